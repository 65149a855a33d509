/*
 * Drives a motion platform through the ForceSeatMI interface from a dedicated worker thread.
 * Initialize creates the interface and prepares one logical position structure that is reused for
 * every send. Activate starts a thread whose loop runs a state machine beginning in
 * MotionSystemState_Research, and those states call Open, IsReady, SendCurrentDataToMotionSystem
 * and Close on the device returned by Current. Pitch, roll and heave from the manager are rescaled
 * from [-1, 1] to the logical position range before each send. QuitAllowed and ForcedClosure
 * decide at shutdown whether the thread may stop now or must keep running.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;

namespace LorreNix.PlatformPackage
{
    public class DynamicPlatformDevice_MotionSystem : DynamicPlatformDevice_Base
    {
        /* ---------------------------------------------------------------------------------------------------- */
        #region MotionSystems global variables
        protected MotionSystems.ForceSeatMI m_fsmi;
        /// <summary>
        /// Set by Open from the result of BeginMotionControl; IsReady requires it together with a
        /// running ForceSeatPM process and a loaded interface.
        /// </summary>
        protected bool _isMotionControlStarted;
        /// <summary>
        /// Reused for every send: each call overwrites only pitch, roll and heave, while
        /// structSize, state and mask keep the values set in Initialize.
        /// </summary>
        protected MotionSystems.FSMI_TopTablePositionLogical m_platformPosition;
        protected ThreadController _threadController;
        #endregion
        /* ---------------------------------------------------------------------------------------------------- */
        #region MotionSystem ValueLimit
        private const int PLATFORM_POSITION_LOGIC_MIN = -32767;
        /// <summary>
        /// Symmetric bounds for the logical axes; ApplyMotionSystemFactors maps -1 to -32767, 0 to
        /// 0 and 1 to 32767, all within the range of a short.
        /// </summary>
        private const int PLATFORM_POSITION_LOGIC_MAX = 32767;
        #endregion

        public static DynamicPlatformDevice_MotionSystem Current
        {
            get
            {
                // Resolves to null when the manager's current device is another platform type, and
                // the state classes dereference it directly.
                return MotionVR_Manager.CurrentDynamicPlatformDevice as DynamicPlatformDevice_MotionSystem;
            }
        }

        /* MONOBEHAVIOR ************************************************************************************************ */
        #region MonoBehaviors start & update
        /// <summary>
        /// MonoBehaviours init method.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            /* MotionSystems ForceSeatPM interface initialization */
            m_fsmi = new MotionSystems.ForceSeatMI();
            if(m_fsmi.IsLoaded())
            {
                // The structure is only filled when the interface loaded; otherwise it keeps
                // default field values. structSize receives the marshalled size of the structure,
                // narrowed to a byte.
                m_platformPosition = new MotionSystems.FSMI_TopTablePositionLogical();
                m_platformPosition.mask = 0;
                m_platformPosition.structSize = (byte)Marshal.SizeOf(m_platformPosition);
                m_platformPosition.state = 0;
                // The final mask combines the STATE and POSITION bits and replaces the zero
                // assigned above.
                m_platformPosition.mask = MotionSystems.FSMI_POS_BIT.STATE | MotionSystems.FSMI_POS_BIT.POSITION;
            }
            // Cleared here so that the first Activate call creates the controller.
            _threadController = null;
        }
        #endregion
        /* ************************************************************************************************************* */

        /* THREADS ***************************************************************************************************** */
        #region Thread methods
        private void Thread()
        {
            // With usage Disabled the thread returns before any state machine is created here.
            if (MotionVR_Manager.Instance.usage == Usage.Disabled) return;
            Console.Log("[MotionSystem] Thread started !", "", MotionVR_Manager.Verbose);
            _threadStateMachine = new StateMachine(new MotionSystemState_Research());
            Stopwatch watch = new Stopwatch();
            watch.Start();
            while (_threadStateMachine.IsRunning())
            {
                _threadStateMachine.Process();
                // Paces the loop to at most about 90 iterations per second: if Process took less
                // than 11.111 ms the thread sleeps for the remainder. For example, a 4 ms Process
                // sleeps RoundToInt(7.111) = 7 ms, while a slower Process gets no sleep.
                if (watch.ElapsedMilliseconds < 11.111111f)
                    System.Threading.Thread.Sleep(Mathf.RoundToInt(11.111111f - watch.ElapsedMilliseconds));
                // Restarting after the sleep means the next comparison measures only the next
                // Process call.
                watch.Restart();//We don't need to stop and start watch, Restart() do it;
            }
        }
        #endregion
        /* ************************************************************************************************************* */

        /* MOTIONSYSTEM ************************************************************************************************ */
        #region MotionSystem public functions
        public override void Activate()
        {
            Console.Log("[MotionSystem] Activate device", "Motion system", MotionVR_Manager.Verbose);
            if (_threadController == null)
            {
                // The controller is created once and reused, so a second Activate while the thread
                // runs starts nothing new.
                _threadController = ThreadController.Instantiate(transform, "MotionSystem_ThreadController");
            }
            if (!_threadController.IsRunning())
            {
                _threadController.StartThread(Thread);
            }
        }

        public override State GetState()
        {
            return base.GetState();
        }

        internal void Open()
        {
            // Called on entering the research state and again on each research tick until IsReady
            // holds. It does nothing while the ForceSeatPM process is absent or the interface
            // failed to load, which leaves _isMotionControlStarted unchanged.
            if (IsForceSeatPMStarted())
            {
                if (m_fsmi.IsLoaded())
                {
                    _isMotionControlStarted = m_fsmi.BeginMotionControl();
                    if (MotionVR_Manager.Verbose)
                    {
                        if (_isMotionControlStarted)
                        {
                            Console.Log("[MotionSystem] System connected!");
                        }
                        else
                        {
                            Console.LogError("[MotionSystem] Can't connect the system!");
                        }
                    }
                }
            }
        }

        internal void Close()
        {
            if (m_fsmi != null)
            {
                // Ends motion control and disposes the interface only when it loaded;
                // _isMotionControlStarted is not reset here.
                if (m_fsmi.IsLoaded())
                {
                    m_fsmi.EndMotionControl();
                    m_fsmi.Dispose();
                }
            }
        }

        internal bool IsReady()
        {
            return (IsForceSeatPMStarted() && m_fsmi.IsLoaded() && _isMotionControlStarted);
        }

        internal bool IsForceSeatPMStarted()
        {
            return ProcessExists("ForceSeatPM");
        }

        internal bool ProcessExists(string processName)
        {
            // Matches by process name as Process.GetProcessesByName does, so any number of
            // matching processes counts as running.
            return Process.GetProcessesByName(processName).Length != 0;
        }

        internal void SendCurrentDataToMotionSystem()
        {
            SendDataToMotionSystem(MotionVR_Manager.GetLogicalModifierToSend());
        }

        internal float ApplyMotionSystemFactors(float modifier, float min, float max)
        {
            // Linear map from [-1, 1] to [min, max]: with min -32767 and max 32767, modifier 0.5
            // gives 1.5 / 2 * 65534 - 32767 = 16383.5, which RoundToInt turns into 16384. No
            // clamping happens, so only inputs inside [-1, 1] stay inside [min, max].
            return (modifier + 1f) / 2f * (max - min) + min;
        }

        internal void SendDataToMotionSystem(LogicalModifiers logicalModifiers)
        {

            // Only pitch, roll and heave are written from the modifiers; other fields of the
            // structure keep their earlier values.
            m_platformPosition.pitch = (short)Mathf.RoundToInt(ApplyMotionSystemFactors(logicalModifiers.Pitch, PLATFORM_POSITION_LOGIC_MIN, PLATFORM_POSITION_LOGIC_MAX));
            m_platformPosition.roll = (short)Mathf.RoundToInt(ApplyMotionSystemFactors(logicalModifiers.Roll, PLATFORM_POSITION_LOGIC_MIN, PLATFORM_POSITION_LOGIC_MAX));
            m_platformPosition.heave = (short)Mathf.RoundToInt(ApplyMotionSystemFactors(logicalModifiers.Heave, PLATFORM_POSITION_LOGIC_MIN, PLATFORM_POSITION_LOGIC_MAX));

            if (m_fsmi.IsLoaded())
            {
                // The manager records the modifiers as sent only when the send reports success; a
                // not-loaded interface or a failed send falls through to the error log.
                if (m_fsmi.SendTopTablePosLog(ref m_platformPosition))
                {
                    MotionVR_Manager.SetSentLogicalModifiers(logicalModifiers);
                    return;
                }
            }
            UnityEngine.Debug.LogError("[MotionSystem] Can't send modifiers!");
        }

        public override void ForcedClosure()
        {
            if (_threadController != null)
                if (_threadController.IsRunning())
                    _threadController.StopThread();
            // Close is called on Current, the manager's active device, after the worker thread has
            // been asked to stop.
            DynamicPlatformDevice_MotionSystem.Current.Close();
        }

        public override bool QuitAllowed(bool silentMode = false)
        {
            // An emergency stop skips the homing requirement: the device is closed at once and
            // quitting is allowed.
            if (MotionVR_Manager.IsEmergencyStop()) //Bypass home method
            {
                if (!silentMode) Console.Log("[MotionSystem] Authorized closure", "Emergency stop", MotionVR_Manager.Verbose);
                ForcedClosure();
                return true;
            }
            else if (_threadStateMachine.IsRunning() && MotionVR_Manager.IsFound())
            {
                // Quitting is refused while the state machine still runs and the manager reports
                // the platform found, so the states can complete their own shutdown path first.
                if (!silentMode) Console.Log("[MotionSystem] Blocked closure", "Homing needed", MotionVR_Manager.Verbose);
                return false;
            }
            // Once the state machine has stopped or no platform is found, any running thread is
            // stopped and quitting is allowed; Close is not called on this path.
            if (_threadController != null)
                if (_threadController.IsRunning())
                    _threadController.StopThread();
            if (!silentMode) Console.Log("[MotionSystem] Authorized closure", "Homing ended", MotionVR_Manager.Verbose);
            return true;
        }
        #endregion
    }
}
