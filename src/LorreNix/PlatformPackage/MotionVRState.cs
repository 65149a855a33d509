/*
 * States for the serial-port platform, run by the worker thread of DynamicPlatformDevice_MotionVR.
 * Research retries COM8 about once a second and, with Optional usage, stops as Disconnected after
 * 15 seconds. Once the port is open, Initialization sends a slow speed and the neutral pose for 5
 * seconds, and its Exit raises the speed to full before Running takes over. Running streams the
 * manager's modifiers each tick and reopens the port when it drops. EmergencyStop and Closure both
 * reduce the speed before moving the cylinders; Closure quits with Closed after 5 seconds or when
 * the port is gone.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace LorreNix.PlatformPackage
{
    public abstract class MotionVRState : StateMachine.State
    {
        /// <summary>
        /// Casts GetStateID to State; for Running, the ID depends on the port state at call time.
        /// </summary>
        public virtual State GetState()
        {
            return (State)GetStateID();
        }
    }

    public class MotionVRState_Research : MotionVRState
    {
        private System.Diagnostics.Stopwatch timer;

        private float duration = 15f;//s

        /* ENTER / EXIT STATE --------------------------------------------------------------------------------------*/
        #region enter & exit
        public override void Enter()
        {
            Console.Log("[MotionVR] Enter State_Research", "", MotionVR_Manager.Verbose);
            timer = new System.Diagnostics.Stopwatch();

            timer.Start();
            // Only warns; the timer keeps running and Process still attempts the port.
            if (SerialPort.GetPortNames().ToList().Find(x => x.Contains("COM" + 8)) == null)
            {
                Console.LogWarning("[MotionVR] Can't find any device connected to the serial port COM" + 8, "Waiting for connection...", MotionVR_Manager.Verbose);
            }
        }

        public override StateMachine.State Process()
        {
            // Shutdown is honoured before the timeout, so closing during research goes through
            // Closure even if no port was opened.
            if (MotionVR_Manager.IsShutdownInProgress()) return new MotionVRState_Closure();
            if (MotionVR_Manager.Instance.usage == Usage.Optionnal)
            {
                if (timer.Elapsed.TotalSeconds > duration)
                {
                    Console.LogWarning("[MotionVR] Timeout", "Can't open the serial port COM8.", MotionVR_Manager.Verbose);
                    return new StateMachine.Stop((int)State.Disconnected);
                }
            }
            // The port number is fixed at 8, and OpenSerialPort returns silently if COM8 is not
            // listed.
            DynamicPlatformDevice_MotionVR.Current.OpenSerialPort(8);
            if (DynamicPlatformDevice_MotionVR.Current.IsSerialPortReady())
                return new MotionVRState_Initialization();
            // The one-second sleep blocks the worker thread, so a failed search retries about once
            // per second instead of at the loop's usual pace.
            Thread.Sleep(1000);
            return base.Process();
        }

        public override void Exit()
        {
            Console.Log("[MotionVR] Exit State_Research", "", MotionVR_Manager.Verbose);
        }
        #endregion
        /* -------------------------------------------------------------------------------------------------------- */

        /* GETTERS/SETTERS ------------------------------------------------------------------------------------------ */
        #region Getters & Setters
        public override int GetStateID()
        {
            return (int)State.Searching;
        }
        #endregion
    }

    public class MotionVRState_Initialization : MotionVRState
    {
        private System.Diagnostics.Stopwatch timer;

        /// <summary>
        /// Seconds spent repeating the neutral pose at low speed before Running starts.
        /// </summary>
        private float duration = 5f;//s

        /* ENTER / EXIT STATE --------------------------------------------------------------------------------------*/
        #region enter & exit
        public override void Enter()
        {
            Console.Log("[MotionVR] Enter State_Initialization", "", MotionVR_Manager.Verbose);
            LorreNix.GPv3Integration.Settings.DeviceSettings.MotionVRDetected();
            timer = new System.Diagnostics.Stopwatch();
            timer.Start();
            try
            {
                // Speed 0.02 is sent first so the move to the neutral pose is made slowly. An
                // exception from either send is logged and the state is still entered, and Process
                // keeps resending the pose.
                DynamicPlatformDevice_MotionVR.Current.SendInitToMotionVR(0.02f);
                DynamicPlatformDevice_MotionVR.Current.SendDataToMotionVR(new LogicalModifiers(0, 0, 0));
            }
            catch (Exception ex)
            {
                Console.LogException("[MotionVR] Exception catched on platfrom intialization", ex);
            }
        }

        public override StateMachine.State Process()
        {
            // The 5-second check comes first, so on expiry the state ends without sending;
            // otherwise the neutral frame is sent before emergency and shutdown are checked.
            if (timer.Elapsed.TotalSeconds > duration) return new MotionVRState_Running();
            DynamicPlatformDevice_MotionVR.Current.SendDataToMotionVR(new LogicalModifiers(0, 0, 0));
            if (MotionVR_Manager.IsEmergencyStop()) return new MotionVRState_EmergencyStop();
            if (MotionVR_Manager.IsShutdownInProgress()) return new MotionVRState_Closure();
            return base.Process();
        }

        public override void Exit()
        {
            // Exit runs on every way out, including to EmergencyStop or Closure, so the speed is
            // set to 1 here before those states lower it again.
            DynamicPlatformDevice_MotionVR.Current.SendInitToMotionVR(1f);
            Console.Log("[MotionVR] Exit State_Initialization", "", MotionVR_Manager.Verbose);
        }
        #endregion

        /* GETTERS/SETTERS ------------------------------------------------------------------------------------------ */
        #region Getters & Setters
        public override int GetStateID()
        {
            return (int)State.Initialization;
        }
        #endregion
    }

    public class MotionVRState_Running : MotionVRState
    {
        /* ENTER / EXIT STATE --------------------------------------------------------------------------------------*/
        #region enter & exit
        public override void Enter()
        {
            Console.Log("[MotionVR] Enter State_Running", "", MotionVR_Manager.Verbose);
        }

        public override StateMachine.State Process()
        {
            try
            {
                // Emergency and shutdown come first; while the port is down, each tick tries to
                // reopen COM8 instead of sending.
                if (MotionVR_Manager.IsEmergencyStop()) return new MotionVRState_EmergencyStop();
                if (MotionVR_Manager.IsShutdownInProgress()) return new MotionVRState_Closure();
                if (!DynamicPlatformDevice_MotionVR.Current.IsSerialPortReady())
                    DynamicPlatformDevice_MotionVR.Current.OpenSerialPort(8);
                else
                {
                    DynamicPlatformDevice_MotionVR.Current.SendCurrentDataToMotionVR();
                }

            }
            catch (Exception)
            {
                // Any exception from a send or reopen closes the port, so the next tick attempts
                // to reopen it, and GetStateID reports ConnectionLost meanwhile.
                DynamicPlatformDevice_MotionVR.Current.CloseSerialPort();
                Console.LogError("[MotionVR] Connection lost", "", true);
            }
            return base.Process();
        }

        public override void Exit()
        {
            Console.Log("[MotionVR] Exit State_Running", "", MotionVR_Manager.Verbose);
        }
        #endregion

        /* GETTERS/SETTERS ------------------------------------------------------------------------------------------ */
        #region Getters & Setters
        public override int GetStateID()
        {
            // The reported ID follows the port rather than the state object, so Running reads as
            // ConnectionLost whenever the port is closed.
            if(!DynamicPlatformDevice_MotionVR.Current.IsSerialPortReady())
                return (int)State.ConnectionLost;
            return (int)State.Running;
        }
        #endregion
    }

    public class MotionVRState_Closure : MotionVRState
    {
        private System.Diagnostics.Stopwatch timer;

        private float duration = 5f;//s

        /* ENTER / EXIT STATE --------------------------------------------------------------------------------------*/
        #region enter & exit
        public override void Enter()
        {
            Console.Log("[MotionVR] Enter State_Closure", "Release version", MotionVR_Manager.Verbose);
            try
            {
                // The port is reopened only when it is already open, which closes and recreates it
                // before the slow-speed and zero frames are sent.
                if (DynamicPlatformDevice_MotionVR.Current.IsSerialPortReady())
                {
                    DynamicPlatformDevice_MotionVR.Current.OpenSerialPort(8);
                    DynamicPlatformDevice_MotionVR.Current.SendInitToMotionVR(0.02f); //Slowy!
                    // SendRawDataToMotionVR clamps zeros to 0x200 for each cylinder, the lowest
                    // value a frame can carry.
                    DynamicPlatformDevice_MotionVR.Current.SendRawDataToMotionVR(new int[4] { 0, 0, 0, 0 });
                }
            }
            catch (Exception ex)
            {
                Console.LogException("[MotionVR] Exception catched on platform closure", ex);
            }
            // The timer starts after the sends, so their duration does not count toward the 5
            // seconds.
            timer = new System.Diagnostics.Stopwatch();
            timer.Start();
        }

        public override StateMachine.State Process()
        {
            // Quits with Closed after 5 seconds or as soon as the port is no longer open; until
            // then the zero frame is resent each tick.
            if(timer.Elapsed.TotalSeconds > duration || !DynamicPlatformDevice_MotionVR.Current.IsSerialPortReady()) return new StateMachine.Quit((int)State.Closed);
            DynamicPlatformDevice_MotionVR.Current.SendRawDataToMotionVR(new int[4] { 0, 0, 0, 0 });
            return base.Process();
        }

        public override void Exit()
        {
            Console.Log("[MotionVR] Exit State_Closure", "", MotionVR_Manager.Verbose);
            if (DynamicPlatformDevice_MotionVR.Current.IsSerialPortReady())
            {
                DynamicPlatformDevice_MotionVR.Current.CloseSerialPort();
            }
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

    public class MotionVRState_EmergencyStop : MotionVRState
    {
        /// <summary>
        /// A per-instance flag, so each new EmergencyStop state sends the slow speed again on its
        /// first override.
        /// </summary>
        private bool _slowModeEnabled = false;
        /* ENTER / EXIT STATE --------------------------------------------------------------------------------------*/
        #region enter & exit
        public override StateMachine.State Process()
        {
            if (MotionVR_Manager.IsShutdownInProgress()) return new MotionVRState_Closure();
            // Without an override height nothing is sent; with one, the slow speed goes out once
            // before the first position.
            float? height = MotionVR_Manager.GetEmergencyOverridedHeight();
            if (height != null)
            {
                if (!_slowModeEnabled)
                {
                    DynamicPlatformDevice_MotionVR.Current.SendInitToMotionVR(0.02f);
                    _slowModeEnabled = true;
                    Console.Log("[MotionVR] Emergency movement required, set speed to 0.02%", "", MotionVR_Manager.Verbose);
                }
                // The override height is clamped to [0, 1] and scaled to 0xFFFF, then
                // SendRawDataToMotionVR clamps it to [0x200, 0xFBFF]. For example, 0.5 gives
                // 32767.5, rounded to 32768 = 0x8000 for all four cylinders, while 1 gives 65535,
                // sent as 0xFBFF.
                int logicalValue = Mathf.RoundToInt(Mathf.Clamp01((float)height) * 0xffff);
                DynamicPlatformDevice_MotionVR.Current.SendRawDataToMotionVR(
                    new int[4]
                    {
                        logicalValue,
                        logicalValue,
                        logicalValue,
                        logicalValue
                    });
            }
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
