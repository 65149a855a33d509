/*
 * State machine states for the ForceSeatMI platform, executed by the device's worker thread.
 * Research opens motion control on entry and on each tick until the device reports ready, then
 * hands over to Running; with Optional usage it gives up after 15 seconds with a Stop carrying
 * Disconnected. Running sends the manager's current modifiers every tick, switching to
 * EmergencyStop when an emergency stop is raised and to Closure when shutdown starts, with
 * emergency checked first. Closure closes the device on entry and quits on its first tick with
 * Closed.
 */
namespace LorreNix.PlatformPackage
{
    public abstract class MotionSystemState : StateMachine.State
    {
        /// <summary>
        /// Casts the integer from GetStateID to the State enum, so each subclass's ID must be a
        /// State value.
        /// </summary>
        public virtual State GetState()
        {
            return (State)GetStateID();
        }
    }

    public class MotionSystemState_Research : MotionSystemState
    {
        /// <summary>
        /// Timeout in seconds, applied only with Optional usage; with other usages research
        /// continues indefinitely.
        /// </summary>
        private float duration = 15f;//s

        private System.Diagnostics.Stopwatch timer;

        /* ENTER / EXIT STATE --------------------------------------------------------------------------------------*/
        #region enter & exit

        public override void Enter()
        {
            Console.Log("[MotionSystem] Enter State_Research", "", MotionVR_Manager.Verbose);
            timer = new System.Diagnostics.Stopwatch();
            timer.Start();
            DynamicPlatformDevice_MotionSystem.Current.Open();
            base.Enter();
        }

        public override StateMachine.State Process()
        {
            // The timeout is checked before readiness, so past 15 seconds research stops even if
            // the connection would have succeeded on this tick.
            if (MotionVR_Manager.Instance.usage == Usage.Optionnal)
            {
                if (timer.Elapsed.TotalSeconds > duration)
                {
                    Console.LogWarning("[MotionSystem] Timeout", "Can't open the communication with ForceSeatPM.", MotionVR_Manager.Verbose);
                    return new StateMachine.Stop((int)State.Disconnected);
                }
            }
            // IsReady needs the ForceSeatPM process, a loaded interface and started motion
            // control; until then Open is retried and the state returns base.Process().
            if (DynamicPlatformDevice_MotionSystem.Current.IsReady())
                return new MotionSystemState_Running();
            else
            {
                DynamicPlatformDevice_MotionSystem.Current.Open();
                return base.Process();
            }
        }

        public override void Exit()
        {
            Console.Log("[MotionSystem] Exit State_Research", "", MotionVR_Manager.Verbose);
            base.Exit();
        }
        #endregion

        /* GETTERS/SETTERS ------------------------------------------------------------------------------------------ */
        #region Getters & Setters
        public override int GetStateID()
        {
            return (int)State.Searching;
        }
        #endregion
    }

    public class MotionSystemState_Running : MotionSystemState
    {
        /* ENTER / EXIT STATE --------------------------------------------------------------------------------------*/
        #region enter & exit
        public override void Enter()
        {
            Console.Log("[MotionSystem] Enter State_Running", "", MotionVR_Manager.Verbose);
            // Called on each entry into Running, reporting the detected platform to the device
            // settings.
            LorreNix.GPv3Integration.Settings.DeviceSettings.MotionSystemDetected();
            base.Enter();
        }

        public override StateMachine.State Process()
        {
            // Emergency stop is tested before shutdown, so with both flags set the machine goes to
            // EmergencyStop; no data is sent on a tick that changes state.
            if (MotionVR_Manager.IsEmergencyStop()) return new MotionSystemState_EmergencyStop();
            else if (MotionVR_Manager.IsShutdownInProgress()) return new MotionSystemState_Closure();
            else
            {
                DynamicPlatformDevice_MotionSystem.Current.SendCurrentDataToMotionSystem();
            }
            return base.Process();
        }

        public override void Exit()
        {
            Console.Log("[MotionSystem] Exit State_Running", "", MotionVR_Manager.Verbose);
            base.Exit();
        }
        #endregion

        /* GETTERS/SETTERS ------------------------------------------------------------------------------------------ */
        #region Getters & Setters
        public override int GetStateID()
        {
            return (int)State.Running;
        }
        #endregion
    }

    public class MotionSystemState_Closure : MotionSystemState
    {
        /* ENTER / EXIT STATE --------------------------------------------------------------------------------------*/
        #region enter & exit
        public override void Enter()
        {
            Console.Log("[MotionSystem] Enter State_Closure", "", MotionVR_Manager.Verbose);
            // Close ends motion control and disposes the interface on entry, before Process
            // returns the Quit.
            DynamicPlatformDevice_MotionSystem.Current.Close();
            base.Enter();
        }

        public override StateMachine.State Process()
        {
            // Closure lasts one tick, and the Quit carries Closed as its state ID.
            return new StateMachine.Quit((int)State.Closed);
        }

        public override void Exit()
        {
            Console.Log("[MotionSystem] Exit State_Closure", "", MotionVR_Manager.Verbose);
            base.Exit();
        }
        #endregion

        /* GETTERS/SETTERS ------------------------------------------------------------------------------------------ */
        #region Getters & Setters
        public override int GetStateID()
        {
            return (int)State.Closing;
        }
        #endregion
    }

    public class MotionSystemState_EmergencyStop : MotionSystemState
    {
        /* ENTER / EXIT STATE --------------------------------------------------------------------------------------*/
        #region enter & exit
        public override StateMachine.State Process()
        {
            // Has no shutdown check and sends no data; each tick just returns base.Process().
            return base.Process();
        }
        #endregion

        /* GETTERS/SETTERS ------------------------------------------------------------------------------------------ */
        #region Getters & Setters
        public override int GetStateID()
        {
            return (int)State.EmergencyStop;
        }
        #endregion
    }
}
