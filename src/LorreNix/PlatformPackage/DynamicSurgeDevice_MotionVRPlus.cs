/*
 * Drives a MotionVR+ surge actuator (SCN6) over a serial port from a background thread paced at
 * about 10 Hz. Activate starts that thread, which runs a state machine beginning in the research
 * state. The states call back into this component through MotionVRPlus_Manager.CurrentSurgeDevice
 * to open the port, send speed, surge and stop commands, and close it. The _scn6 connection and
 * previousSpeedSent are shared between those states and this class. Initialize must run before
 * QuitAllowed or ForcedClosure, because both use _threadStateMachine without a null check.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using System.IO.Ports;
using System.Linq;

namespace LorreNix.PlatformPackage
{
    public class DynamicSurgeDevice_MotionVRPlus : MonoBehaviour
    {
        public static DynamicSurgeDevice_MotionVRPlus Current => MotionVRPlus_Manager.CurrentSurgeDevice;
        /// <summary>
        /// Full-scale position in metres; ConvertFromRealPosition and ConvertToRealPosition divide
        /// or multiply by it.
        /// </summary>
        public float MaxSurgeAmplitude = 0.07f; // 70 mm
        /// <summary>
        /// Full-scale speed in metres per second, used the same way by the speed conversions.
        /// </summary>
        public float MaxSpeedValue = 0.2f; // 20 cm/s

        protected ThreadController _threadController;
        protected StateMachine _threadStateMachine;

        protected SCN6_SocketCommunication _scn6;
        /// <summary>
        /// Last speed passed to SendSpeedToActuator, so an unchanged speed is not resent; -1 means
        /// nothing has been sent yet on this connection.
        /// </summary>
        protected float previousSpeedSent = -1f;

        private const int ACTUATOR_POSITION_LOGIC_MIN = 0; //In counter in the actuator
        /// <summary>
        /// Position counts run negative: a fully extended surge maps to -7000 and rest maps to 0.
        /// </summary>
        private const int ACTUATOR_POSITION_LOGIC_MAX = -7000; //In counter in the actuator
        private const int ACTUATOR_SPEED_LOGIC_MIN = 100; //In counter in the actuator
        private const int ACTUATOR_SPEED_LOGIC_MAX = 7500; //In counter in the actuator

        public virtual void Initialize()
        {
            // Gives GetState and QuitAllowed a machine with no state until the thread replaces it.
            _threadStateMachine = new StateMachine(null);
            _threadController = null;
        }

        /// <summary>
        /// Thread started at the beggining of experience
        /// Initialize the SCN6, if it fails, the thread stop itself 
        /// We send a surge only if there is variation
        /// </summary>
        protected virtual void Thread()
        {
            if (MotionVRPlus_Manager.Instance.usage == Usage.Disabled)
                return;
            Console.Log("[MotionVR+] Thread started !", "", MotionVRPlus_Manager.Verbose);

            // Every run starts in the research state, which looks for the actuator before any
            // command is sent.
            _threadStateMachine = new StateMachine(new MotionVRPlusState_Research());

            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            while (_threadStateMachine.IsRunning())
            {
                _threadStateMachine.Process();

                // Keeps each iteration near 100 ms: if Process took 30 ms, the thread sleeps the
                // remaining 70 ms; if it took longer, the next Process runs at once.
                if (stopwatch.ElapsedMilliseconds < 100)
                {
                    System.Threading.Thread.Sleep(Mathf.RoundToInt(100 - stopwatch.ElapsedMilliseconds));
                }
                stopwatch.Restart();
            }
        }

        public virtual void Activate()
        {
            Console.Log("[MotionVR+] Activate device", "SCN6 actuators", MotionVRPlus_Manager.Verbose);
            // The controller is created once as a child of this transform and reused on later
            // calls.
            if (_threadController == null)
            {
                _threadController = ThreadController.Instantiate(transform, "MotionVRPlus_ThreadController");
            }
            // A second Activate while the thread runs does not start another thread.
            if (!_threadController.IsRunning())
            {
                _threadController.StartThread(Thread, null, false);
            }
        }

        public virtual State GetState()
        {
            if (_threadStateMachine == null || !_threadStateMachine.IsRunning())
            {
                return State.Disabled;
            }
            // The running state's ID is cast directly to the State enum, so state IDs must match
            // its values.
            return (State)_threadStateMachine.GetStateID();
        }

        /// <summary>
        /// Convert the speed into multipler in [0,1] range
        /// </summary>
        /// <param name="realSpeed">Real speed from file to convert</param>
        /// <returns></returns>
        public float ConvertFromRealSpeed(float realSpeed)
        {
            // Example: 0.1 m/s with the default 0.2 gives 0.5; negative input gives 0 and anything
            // above the maximum gives 1.
            return Mathf.Clamp01(realSpeed / MaxSpeedValue);
        }

        /// <summary>
        /// Same as ConverFromRealSpeed, but with position
        /// </summary>
        /// <param name="realPosition"></param>
        /// <returns></returns>
        public float ConvertFromRealPosition(float realPosition)
        {
            return Mathf.Clamp01(realPosition / MaxSurgeAmplitude);
        }

        /// <summary>
        /// Convert a multiplier in [0,1] range into MotionVR+ speed
        /// </summary>
        /// <param name="relativeSpeed"></param>
        /// <returns></returns>
        public float ConvertToRealSpeed(float relativeSpeed)
        {
            // Example: 0.5 gives 0.1 m/s; the result stays within [0, MaxSpeedValue].
            return Mathf.Clamp(relativeSpeed * MaxSpeedValue, 0f, MaxSpeedValue);
        }

        /// <summary>
        /// Same as ConvertToRealSpeed, but with position
        /// </summary>
        /// <param name="relativePosition"></param>
        /// <returns></returns>
        public float ConvertToRealPosition(float relativePosition)
        {
            return Mathf.Clamp(relativePosition * MaxSurgeAmplitude, 0f, MaxSurgeAmplitude);
        }


        /************ 
         * SCN6 FUNCTIONS 
         * *********/

        internal bool IsSCN6Ready() { return _scn6 != null && !_scn6.FailureHappened && _scn6.State == State.Running; }
        internal SCN6_SocketCommunication GetSCN6() { return _scn6; }

        internal Task<string> OpenSCN6(ushort portIndex)
        {
            // Example: port 9 matches a listed name ending in "COM9". A null return tells the
            // research state there is no attempt pending, so it tries again on a later tick.
            if (SerialPort.GetPortNames().ToList().Find(x => x.EndsWith("COM" + portIndex)) == null)
            {
                return null;
            }

            if (_scn6 != null)
                CloseSCN6(true);

            _scn6 = new SCN6_SocketCommunication();
            // Reset so the first speed is sent to the new connection even if it equals the last
            // value sent on the old one.
            previousSpeedSent = -1f;
            if (_scn6 != null && !_scn6.FailureHappened)
            {
                return _scn6.Initialize(portIndex);
            }

            return null;
        }

        internal async Task<bool> SendCurrentSettings()
        {
            // A cancelled movement sends only a stop command; the speed and surge are not sent.
            if (MotionVRPlus_Manager.MovementCanceled) // If we cancel movement, send stop and return its result
            {
                return await SendStopToActuator();
            }

            SurgeData data = MotionVRPlus_Manager.GetDataToSend();

            // Null means the speed has not changed and nothing was sent, so only a failed send
            // stops the sequence.
            Task<bool> taskSpeedReceived = SendSpeedToActuator(data.Speed);
            if (taskSpeedReceived != null && !await taskSpeedReceived) return false;

            if (!await SendSurgeToActuator(data.Surge)) return false;

            // The data is recorded as sent only after both the speed and the surge commands
            // succeed.
            MotionVRPlus_Manager.SetSentData(data);
            return true;
        }

        internal Task<bool> SendSpeedToActuator(float speed)
        {
            if (previousSpeedSent != speed)
            {
                // The speed is stored as soon as the send is started, before its result is known.
                previousSpeedSent = speed;
                return _scn6.SendData(SCN6_SocketCommunication.MessageType.SetSpeedSCN6, ActuatorSpeed(speed));
            }
            return null;
        }

        internal Task<bool> SendSurgeToActuator(float surge)
        {
            return _scn6.SendData(SCN6_SocketCommunication.MessageType.MoveSCN6, ActuatorDelta(surge));
        }

        internal Task<bool> SendStopToActuator()
        {
            return _scn6.SendData(SCN6_SocketCommunication.MessageType.StopMoveSCN6, "");
        }

        internal async Task CloseSCN6(bool emergency = false)
        {
            if (IsSCN6Ready())
            {
                // A connection opened meanwhile stays.
                SCN6_SocketCommunication scn6 = _scn6;
                // The close status string is only used for the log line below.
                string status = await scn6.Close(emergency);
                if (_scn6 == scn6) _scn6 = null;
                Console.Log("[MotionVR+] SCN6 closed", status, MotionVRPlus_Manager.Verbose);
            }
        }

        /// <summary>
        /// Convert speed to actuator speed logic
        /// </summary>
        /// <param name="speed"></param>
        /// <returns></returns>
        internal static string ActuatorSpeed(float speed)
        {
            // Example: 0.5 × 7500 = 3750 → "3750"; 0.01 gives 75, which is raised to the minimum
            // "100"; 2 is capped at "7500".
            return Mathf.FloorToInt(Mathf.Clamp(ACTUATOR_SPEED_LOGIC_MAX * speed, ACTUATOR_SPEED_LOGIC_MIN, ACTUATOR_SPEED_LOGIC_MAX)).ToString();
        }

        /// <summary>
        /// Convert surge to actuator delta logic
        /// </summary>
        /// <param name="delta"></param>
        /// <returns></returns>
        internal static string ActuatorDelta(float delta)
        {
            // Example: 0.5 → 0.5 × -7000 = -3500 → "-3500"; inputs outside [0, 1] are clamped
            // first, so the string is always between "-7000" and "0".
            return Mathf.Clamp(Mathf.Clamp01(delta) * ACTUATOR_POSITION_LOGIC_MAX, ACTUATOR_POSITION_LOGIC_MAX, ACTUATOR_POSITION_LOGIC_MIN).ToString("F0");
        }

        public bool WantsToQuit()
        {
            // Non-silent, so the decision is logged.
            return QuitAllowed(false);
        }

        public virtual void ForcedClosure()
        {
            if (_threadController != null)
            {
                //Force the closing of the _threadController, but close has been activated
                if (_threadController.IsRunning())
                {
                    _threadController.StopThread();
                }
            }
            _threadStateMachine.ForceState(null); //Kill the thread even if it works
            // Closes the connection with the emergency flag and does not wait for it to finish.
            CloseSCN6(true);
        }

        public virtual bool QuitAllowed(bool silentMode = true)
        {
            // An emergency stop always allows quitting, and everything is torn down first.
            if (MotionVRPlus_Manager.IsEmergencyStop())
            {
                if (!silentMode)
                    Console.Log("[MotionVR+] Authorized closure", "emergency stop", MotionVRPlus_Manager.Verbose);
                ForcedClosure();
                return true;
            }

            // While the machine runs and the manager reports the device as found, closing is
            // refused.
            if (_threadStateMachine.IsRunning() && MotionVRPlus_Manager.IsFound())
            {
                if (!silentMode)
                    Console.Log("[MotionVR+] Blocked closure", "Homing needed", MotionVRPlus_Manager.Verbose);
                return false;
            }

            if (_threadController != null)
            {
                //Force the closing of the _threadController, but close has been activated
                if (_threadController.IsRunning())
                {
                    _threadController.StopThread();
                }
            }

            if (!silentMode)
                Console.Log("[MotionVR+] Authorized closure", "Homing ended", MotionVRPlus_Manager.Verbose);
            return true;
        }

        public void CloseDevice()
        {

        }
    }
}
