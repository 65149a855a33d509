/*
 * Runs one state at a time and switches when a state's Process returns a different one. On every
 * switch the old state exits before the new one enters and the current state is swapped; only then
 * does the old state get OnNextStep. A null target stops the machine but keeps the last ID.
 */
using UnityEngine;

public class StateMachine
{
    State _currentState;
    /// <summary>
    /// This is the ID reported once no state is current, so the state that led to the stop can
    /// still be read.
    /// </summary>
    int _lastID = 0;

    public StateMachine(State defaultState)
    {
        // A null default leaves the machine stopped, because null equals the empty current state.
        SetState(defaultState);
    }

    public void Process()
    {
        if (_currentState != null)
        {
            State targetState = _currentState.Process();
            if (targetState != _currentState)
                SetState(targetState);
        }
    }

    void SetState(State targetState)
    {
        if (targetState != _currentState)
        {
            if (_currentState != null)
            {
                _lastID = _currentState.GetStateID();
                _currentState.Exit();
            }

            if (targetState != null)
            {
                targetState.Enter();
                _lastID = targetState.GetStateID();
            }

            State previous = _currentState;
            _currentState = targetState;
        
            // This runs after the swap, so code in OnNextStep already sees the new state in place.
            if (previous != null)
                previous.OnNextStep();
        }
    }

    public void ForceState(State targetState)
    {
        SetState(targetState);
    }

    public bool IsRunning() {
        return _currentState != null;
    }

    public int GetStateID() {
        return _currentState == null?_lastID:_currentState.GetStateID();
    }

    public abstract class State
    {

        object[] _args;

        public State(params object[] args)
        {
            _args = args;
        }

        public virtual void Enter() { }

        public virtual State Process()
        {
            return this;
        }

        public virtual void Exit() { }

        public virtual int GetStateID()
        {
            return 0;
        }

        public virtual void OnNextStep()
        {

        }
    }

    public class Stop : State
    {
        protected int ID;

        public Stop(int ID) : base()
        {
            this.ID = ID;
        }

        /// <summary>
        /// Returning null ends the machine on the Process call after this state became current.
        /// </summary>
        public override State Process()
        {
            return null;
        }

        public override int GetStateID()
        {
            return ID;
        }
    }

    public class Quit : Stop
    {

        public Quit(int ID) : base(ID)
        {
        }

        /// <summary>
        /// This runs when the machine leaves this state, so the quit happens one Process call after
        /// entering Quit, after its Exit.
        /// </summary>
        public override void OnNextStep()
        {
            Debug.Log("APPLICATION.QUIT");
            Application.Quit();
        }
    }
}
