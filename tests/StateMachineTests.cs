/*
 * Checks how StateMachine switches between states, using a State that records its Enter and Exit
 * calls. The first Process enters the initial state, and a switch exits the old state before it
 * enters the new one. A null next state stops the machine but keeps the last ID, while a Quit
 * state asks the engine to quit only on the Process after it is entered.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The root StateMachine's switching rules, which every device thread rests on.</summary>
    public class StateMachineTests : EngineTest
    {
        class Step : StateMachine.State
        {
            readonly List<string> _log;
            readonly int _id;
            /// <summary>
            /// Process returns this field, which starts as the state itself, so the machine stays
            /// put until a test sets it.
            /// </summary>
            public StateMachine.State Next;

            public Step(List<string> log, int id) { _log = log; _id = id; Next = this; }
            public override void Enter() => _log.Add("enter " + _id);
            public override void Exit() => _log.Add("exit " + _id);
            public override StateMachine.State Process() => Next;
            public override int GetStateID() => _id;
        }

        [Fact]
        public void OldStateExitsBeforeNewEntersAndNullStopsKeepingLastId()
        {
            var log = new List<string>();
            var first = new Step(log, 2);
            var second = new Step(log, 4);
            var machine = new StateMachine(first);
            // The first Process only enters the initial state.
            machine.Process();
            Assert.Equal(new[] { "enter 2" }, log);

            first.Next = second;
            machine.Process();
            Assert.Equal(new[] { "enter 2", "exit 2", "enter 4" }, log);
            Assert.Equal(4, machine.GetStateID());

            second.Next = null;
            // Returning null stops the machine, and GetStateID still reports the last state.
            machine.Process();
            Assert.False(machine.IsRunning());
            Assert.Equal(4, machine.GetStateID());
            Assert.Equal("exit 4", log[log.Count - 1]);
        }

        [Fact]
        public void QuitAsksTheApplicationToQuitOneStepAfterItIsEntered()
        {
            var log = new List<string>();
            var running = new Step(log, 4);
            var machine = new StateMachine(running);
            running.Next = new StateMachine.Quit(7);

            machine.Process();
            // Engine.Step runs a frame so that any quit request would take effect; right after
            // entering Quit, none has been made.
            Engine.Step();
            Assert.False(Engine.HasQuit);
            Assert.Equal(7, machine.GetStateID());

            machine.Process();
            Engine.Step();
            Assert.True(Engine.HasQuit);
            Assert.False(machine.IsRunning());
            Assert.Equal(7, machine.GetStateID());
        }
    }
}
