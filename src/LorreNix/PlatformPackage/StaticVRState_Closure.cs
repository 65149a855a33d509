/*
 * Shutdown state for the device loop. Entering it asks both plates to stop their data flow, then
 * the state waits a short grace period before quitting the state machine with the Closed ID. Exit
 * closes both plates, which releases their serial ports.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace LorreNix.PlatformPackage
{
    public class StaticVRState_Closure : StaticVRState
    {
        #region Data
        private Stopwatch timer;
        /// <summary>
        /// Grace period in seconds, measured by the stopwatch that Enter starts.
        /// </summary>
        private float duration = 0.1f;
        #endregion

        #region Framework

        public override void Enter()
        {
            Console.Log("[StaticVR] Enter State_Closure", "", StaticVR_Manager.Verbose);

            ForcePlateDevice_KFORCEPlates device = ForcePlateDevice_KFORCEPlates.Current;
            // GetLeftPlatform may itself close an inactive plate, in which case no stop command is
            // sent to it.
            device?.GetLeftPlatform()?.StopDataFlow();
            device?.GetRightPlatform()?.StopDataFlow();

            timer = new Stopwatch();
            timer.Start();
            base.Enter();
        }

        public override StateMachine.State Process()
        {
            if (timer.Elapsed.TotalSeconds > duration)
            {
                return new StateMachine.Quit((int)State.Closed);
            }
            return base.Process();
        }

        public override void Exit()
        {
            Console.Log("[StaticVR] Exit State_Closure", "", StaticVR_Manager.Verbose);

            ForcePlateDevice_KFORCEPlates.Current.CloseLeftPlatform();
            ForcePlateDevice_KFORCEPlates.Current.CloseRightPlatform();
            base.Exit();
        }

        public override int GetStateID()
        {
            return (int)State.Closing;
        }
        #endregion

    }
}
