/*
 * Holds the states of the MotionVR+ thread's state machine, each polled about every 100 ms by
 * Process. The research state opens COM9 until the SCN6 is ready. Initialization then sends the
 * initial speed, the initial surge and the current speed in order, and running resends current
 * settings when they change. Connection-lost closes the port and reopens it, closure closes
 * normally, and emergency stop closes with the emergency flag. Sends are asynchronous:
 * continuations clear _result on success, and Process only starts new work while _result is null.
 * Emergency stop and shutdown are checked before any other work.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace LorreNix.PlatformPackage
{
    public abstract class MotionVRPlusState : StateMachine.State
    {
        public virtual State GetState()
        {
            // Casts the state's ID to the shared State enum, as the device's GetState does.
            return (State)GetStateID();
        }
    }

    //Search for the actuator
    // We are looking for the actuator SCN6 on the serial port 9 for max 15sec
    public class MotionVRPlusState_Research : MotionVRPlusState
    {
        protected System.Diagnostics.Stopwatch timer;
        protected Task<string> _result;

        /// <summary>
        /// Seconds before giving up, applied only when usage is Optionnal.
        /// </summary>
        protected float duration = 15f;

        public override void Enter()
        {
            Console.Log("[MotionVR+] Enter State_Research", "", MotionVRPlus_Manager.Verbose);
            timer = new System.Diagnostics.Stopwatch();
            timer.Start();
            _result = null;
            // This is only a warning; Process still tries to open the port on every tick.
            if (System.IO.Ports.SerialPort.GetPortNames().ToList().Find(x => x.Contains("COM" + 9)) == null)
            {
                Console.LogWarning("[MotionVR+] Can't find any device connected to the serial port COM" + 9, "Waiting for connection...", MotionVRPlus_Manager.Verbose);
            }
        }

        public override StateMachine.State Process()
        {
            if (MotionVRPlus_Manager.IsShutdownInProgress())
                return new MotionVRPlusState_Closure();

            // With any other usage the search never times out and keeps retrying.
            if (MotionVRPlus_Manager.Instance.usage == Usage.Optionnal)
            {
                if (timer.Elapsed.TotalSeconds > duration)
                {
                    Console.LogWarning("[MotionVR+] Timeout", "Can't open the serial port COM9.", MotionVRPlus_Manager.Verbose);

                    return new StateMachine.Stop((int)Result.LostDevice);
                }
            }

            // An open attempt finished without a ready connection, so its returned string is
            // logged as an error.
            if (_result != null && _result.IsCompleted && !MotionVRPlus_Manager.CurrentSurgeDevice.IsSCN6Ready())
            {
                _result.ContinueWith(async res => Debug.LogError(await res));
            }

            if (MotionVRPlus_Manager.CurrentSurgeDevice.IsSCN6Ready())
            {
                // Moves on only when no open attempt is still pending.
                if (_result == null || (_result.IsCompleted)) return new MotionVRPlusState_Initialization();
            }
            else if (_result == null || _result.IsCompleted)
            {
                // Starts a new attempt; a null return (port not listed) leaves _result null, so
                // the next tick retries.
                _result = MotionVRPlus_Manager.CurrentSurgeDevice.OpenSCN6(9);
            }

            return base.Process();
        }

        public override void Exit()
        {
            Console.Log("[MotionVR+] Exit State_Research", "", MotionVRPlus_Manager.Verbose);
        }

        public override int GetStateID()
        {
            return (int)State.Searching;
        }
    }

    // Send the first speed to 0, move to position 0 then set the first speed of the experience if defined
    public class MotionVRPlusState_Initialization : MotionVRPlusState
    {
        /// <summary>
        /// Step counter: 0 sends the initial speed, 1 the initial surge, 2 the current speed, and 3
        /// moves to Running.
        /// </summary>
        private int _increment;
        private Task<bool> _result;
        public override void Enter()
        {
            Console.Log("[MotionVR+] Enter State_Initialization", "", MotionVRPlus_Manager.Verbose);
            GPv3Integration.Settings.DeviceSettings.MotionVRPlusDetected();
            _increment = 0;
            _result = null;
        }

        public override StateMachine.State Process()
        {
            if (MotionVRPlus_Manager.IsEmergencyStop())
                return new MotionVRPlusState_EmergencyStop();

            if (MotionVRPlus_Manager.IsShutdownInProgress())
                return new MotionVRPlusState_Closure();

            DynamicSurgeDevice_MotionVRPlus surgeDevice = MotionVRPlus_Manager.CurrentSurgeDevice;
            // A failed connection goes to ConnectionLost, which closes and reopens it.
            if (surgeDevice.GetSCN6().FailureHappened)
                return new MotionVRPlusState_ConnectionLost();

            // A step starts only once the previous step's result has been handled.
            if (_result == null)
            {
                switch (_increment)
                {
                    case 0:
                        _result = surgeDevice.SendSpeedToActuator(MotionVRPlus_Manager.GetInitialData().Speed);
                        break;
                    case 1:
                        _result = surgeDevice.SendSurgeToActuator(MotionVRPlus_Manager.GetInitialData().Surge);
                        break;
                    case 2:
                        _result = surgeDevice.SendSpeedToActuator(MotionVRPlus_Manager.GetDataToSend().Speed);
                        break;
                    case 3:
                        return new MotionVRPlusState_Running();
                }
                // SendSpeedToActuator returns null when the speed equals the last one sent;
                // calling Result(null) counts that step as done at once.
                if (_result != null)
                    _result.ContinueWith(Result);
                else
                    Result(null);
            }

            return base.Process();
        }

        private async void Result(Task<bool> res)
        {
            // On success the step counter advances and _result is cleared, so the next Process
            // sends the next step.
            if (res == null || await res)
            {
                _increment++;
                _result = null;
            }
            else
            {
                // On failure _result stays set, so this state sends nothing more until emergency
                // stop, shutdown or connection failure leads elsewhere.
                switch (_increment)
                {
                    case 0:
                        Console.LogError("[MotionVR+] Communication error", "Can't set initial speed", true);
                        break;
                    case 1:
                        Console.LogError("[MotionVR+] Communication error", "Can't set initial position", true);
                        break;
                    case 2:
                        Console.LogError("[MotionVR+] Communication error", "Can't set final speed", true);
                        break;
                    default:
                        break;
                }
            }
        }

        public override void Exit()
        {
            Console.Log("[MotionVR+] Exit State_Initialization", "", MotionVRPlus_Manager.Verbose);
        }

        public override int GetStateID()
        {
            return (int)State.Initialization;
        }
    }

    // Running state
    // State_Running
    public class MotionVRPlusState_Running : MotionVRPlusState
    {
        private Task<bool> _result;
        private SurgeData _lastSentSurge;

        public override void Enter()
        {
            Console.Log("[MotionVR+] Enter State_Running", "", MotionVRPlus_Manager.Verbose);
            _result = null;
        }

        public override StateMachine.State Process()
        {
            if (MotionVRPlus_Manager.IsEmergencyStop())
                return new MotionVRPlusState_EmergencyStop();

            if (MotionVRPlus_Manager.IsShutdownInProgress())
                return new MotionVRPlusState_Closure();

            if (MotionVRPlus_Manager.CurrentSurgeDevice.GetSCN6().FailureHappened)
                return new MotionVRPlusState_ConnectionLost();

            if (_result == null)
            {
                // A snapshot of the data to send, or null while movement is cancelled;
                // SendCurrentSettings sends a stop in that case.
                SurgeData surge = MotionVRPlus_Manager.MovementCanceled ? null : new SurgeData(MotionVRPlus_Manager.GetDataToSend());
                // Settings are sent only when this snapshot differs from the last one sent
                // successfully.
                if (surge != _lastSentSurge)
                {
                    _result = MotionVRPlus_Manager.CurrentSurgeDevice.SendCurrentSettings();
                    _result.ContinueWith(async res => {
                        if (await res)
                        {
                            // Storing the snapshot only on success makes changed data eligible to
                            // send on a later tick.
                            _lastSentSurge = surge;
                            _result = null;
                        }
                        else
                        {
                            Console.LogError("[MotionVR+] Communication Error", "Can't send position", true);
                        }
                    });
                }
            }
            return base.Process();
        }

        public override void Exit()
        {
            Console.Log("[MotionVR+] Exit State_Running", "", MotionVRPlus_Manager.Verbose);
        }

        public override int GetStateID()
        {
            return (int)State.Running;
        }
    }

    // Search state after a connection lost
    public class MotionVRPlusState_ConnectionLost : MotionVRPlusState_Research
    {
        /// <summary>
        /// Set by the continuation once the emergency close has finished; Process waits for it.
        /// </summary>
        private bool closed;
        public override void Enter()
        {
            Console.Log("[MotionVR+] Enter State_ConnectionLost", "", MotionVRPlus_Manager.Verbose);
            timer = new System.Diagnostics.Stopwatch();
            timer.Start();
            closed = false;
            // Restarts the timer so an Optionnal search gets a fresh 15 s after the loss.
            MotionVRPlus_Manager.CurrentSurgeDevice.CloseSCN6(true).ContinueWith(async res => { await res; closed = true; });
        }

        public override StateMachine.State Process()
        {
            if (!closed) return this;
            // A connection that is ready again returns straight to Running without repeating
            // Initialization.
            if (MotionVRPlus_Manager.CurrentSurgeDevice.IsSCN6Ready())
            {
                return new MotionVRPlusState_Running();
            }

            // Otherwise the research logic runs: shutdown check, timeout and reopening COM9.
            return base.Process();
        }

        public override void Exit()
        {
            Console.Log("[MotionVR+] Exit State_ConnectionLost", "", MotionVRPlus_Manager.Verbose);
        }

        public override int GetStateID()
        {
            return (int)State.ConnectionLost;
        }
    }

    public class MotionVRPlusState_Closure : MotionVRPlusState
    {
        private Task _result;

        public override void Enter()
        {
            Console.Log("[MotionVR+] Enter State_Closure", "", MotionVRPlus_Manager.Verbose);
        }

        public override StateMachine.State Process()
        {
            if (_result == null)
            {
                // No connection, or one that has failed, means there is nothing to close, so the
                // machine quits at once.
                if (MotionVRPlus_Manager.CurrentSurgeDevice.GetSCN6()?.FailureHappened ?? true)
                {
                    return new StateMachine.Quit((int)Result.Timeout);
                }
                // A normal, non-emergency close; the next ticks wait for it to finish.
                _result = MotionVRPlus_Manager.CurrentSurgeDevice.CloseSCN6();
            }
            else if (_result.IsCompleted)
            {
                return new StateMachine.Quit((int)Result.Timeout);
            }
            return base.Process();
        }

        public override void Exit()
        {
            Console.Log("[MotionVR+] Exit State_Closure", "", MotionVRPlus_Manager.Verbose);
        }

        public override int GetStateID()
        {
            return (int)State.Closing;
        }
    }

    public class MotionVRPlusState_EmergencyStop : MotionVRPlusState
    {
        public override void Enter()
        {
            Console.Log("[MotionVR+] Enter State_EmergencyStop", "", MotionVRPlus_Manager.Verbose);
            // Closes with the emergency flag without waiting. This state has no transition of its
            // own, so the machine stays here.
            MotionVRPlus_Manager.CurrentSurgeDevice.CloseSCN6(true);
        }

        public override StateMachine.State Process()
        {
            return base.Process();
        }

        public override void Exit()
        {
            Console.Log("[MotionVR+] Exit State_EmergencyStop", "", MotionVRPlus_Manager.Verbose);
        }

        public override int GetStateID()
        {
            // Reported as Disabled, the same value GetState gives when the machine is not running.
            return (int)State.Disabled;
        }
    }
}
