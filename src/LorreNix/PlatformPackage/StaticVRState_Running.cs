/*
 * Normal operating state of the device loop. Each tick, it checks for shutdown, a recorded error
 * and plate data flow, then refreshes the device's CoP values. Any of these failures, or an
 * exception thrown during the tick, moves the loop to the connection-lost search. A shutdown moves
 * it to the closure state instead.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using UnityEngine;
using LorreNix.GPv3Integration.Settings;
using Debug = UnityEngine.Debug;

namespace LorreNix.PlatformPackage
{
    public class StaticVRState_Running : StaticVRState
    {
        #region Private
        private bool detectedError;
        #endregion


        #region Framework
        public override void Enter()
        {
            Console.Log("[StaticVR] Enter State_Running", "", StaticVR_Manager.Verbose);
            // This is called on every entry into this state, including re-entries after a lost
            // connection.
            DeviceSettings.StaticVRDetected();
            detectedError = false;
            base.Enter();
        }

        public override StateMachine.State Process()
        {
            try
            {

                // Shutdown is checked first, so a quitting application closes the ports rather
                // than searching again.
                if (StaticVR_Manager.IsShutdownInProgress())
                {
                    return new StaticVRState_Closure();
                }
                if (detectedError)
                {
                    Console.LogError("[StaticVR] Connection Lost", "Error detected on enter state");
                    return new StaticVRState_ConnectionLost();
                }
                if (!ForcePlateDevice_KFORCEPlates.Current.IsDataFlow())
                {
                    Console.LogError("[StaticVR] Connection Lost", "Data flow was stopped");
                    return new StaticVRState_ConnectionLost();
                }
                // This is only reached with both plates flowing, so the CoP refresh runs at the
                // loop's pace.
                ForcePlateDevice_KFORCEPlates.Current.GetCoPFromKFORCEPlates();
            }
            catch (Exception e)
            {
                Console.LogException("Exception catched during communication process", e);
                return new StaticVRState_ConnectionLost();
            }
            return base.Process();
        }

        public override void Exit()
        {
            Console.Log("[StaticVR] Exit State_Running", "", StaticVR_Manager.Verbose);
            base.Exit();
        }
        public override int GetStateID()
        {
            return (int)State.Running;
        }
        #endregion
    }
}
