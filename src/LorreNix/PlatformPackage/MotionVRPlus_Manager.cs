/*
 * Holds the surge target for one surge device and exposes it through static members of a
 * persistent singleton. Callers set a wanted surge position and speed through the Send methods,
 * either in device units or in real units converted by the device, while Update refreshes a
 * keypad/joystick-driven value every frame. GetDataToSend picks one of the two depending on
 * MotionVR_Manager's manual-control flag. Emergency stop is read from MotionVR_Manager, so while
 * it is on the Send methods leave the wanted data untouched. SetSentData records what was last
 * sent, and GetSentData reads it back.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using LorreNix.GPv3Integration.Settings;

namespace LorreNix.PlatformPackage
{
    public class MotionVRPlus_Manager : PersistentSingleton<MotionVRPlus_Manager>
    {
        public Usage usage = Usage.Needed;

        public DynamicSurgeDevice_MotionVRPlus surgeDevice;

        #region Debug
        [Header("Debug")]
        public bool verbose = true;
        #endregion

        #region Hidden
        /// <summary>
        /// Target written by the Send methods; GetDataToSend returns it when manual control is off.
        /// </summary>
        private SurgeData _wantedData;
        /// <summary>
        /// Rebuilt every frame by Update from keypad/joystick state; GetDataToSend returns it when
        /// MotionVR_Manager.ManualControlEnabled is true.
        /// </summary>
        private SurgeData _dataFromInputs;
        /// <summary>
        /// Null until SetSentData is first called; until then GetSentData returns surge 0, speed 1.
        /// </summary>
        private SurgeData _sentData;
        /// <summary>
        /// Starts at surge 0, speed 0.1 in Awake and is replaced by each Activate argument;
        /// RestartResearch activates again with it.
        /// </summary>
        private SurgeData _initialData;

        private bool _shutdownInProgress = false;

        /// <summary>
        /// Raised by StopMoving and lowered by the next SendSurgeData(float) that passes the
        /// emergency-stop check.
        /// </summary>
        private bool _forceStop = false;
        #endregion

        #region Static
        public static DynamicSurgeDevice_MotionVRPlus CurrentSurgeDevice
        {
            get
            {
                if (Instance == null)
                    return null;
                else
                    return Instance.surgeDevice;
            }
        }
        public static bool Verbose
        {
            get
            {
                if (Instance == null)
                    return false;
                return Instance.verbose;
            }
        }
        public static bool MovementCanceled
        {
            get { return Instance._forceStop; }
            internal set { Instance._forceStop = value; }
        }
        #endregion

        protected override void Awake()
        {
            base.Awake();

            // A duplicate instance returns here, so it neither hooks the quit event nor
            // initializes the device again.
            if (DuplicatedSingleton)
                return;

            Application.wantsToQuit += CurrentSurgeDevice.WantsToQuit;
            _dataFromInputs = new SurgeData(0f, 1f);
            _initialData = new SurgeData(0f, 0.1f);
            _wantedData = new SurgeData(0f, 1f);
            CurrentSurgeDevice.Initialize();
        }

        private void Update()
        {
            _dataFromInputs = GetDataFromInputs();
        }

        public static SurgeData GetSentData()
        {
            return Instance == null || Instance._sentData == null
                ? new SurgeData(0f, 1f)
                : Instance._sentData;
        }
        public static void SendRealSurgePosition(float position)
        {
            float surge = CurrentSurgeDevice.ConvertFromRealPosition(position);

            SendSurgeData(surge);
        }
        public static void SendRealSurgePositionAndSpeed(float position, float speed)
        {
            SurgeData data = new SurgeData(CurrentSurgeDevice.ConvertFromRealPosition(position), CurrentSurgeDevice.ConvertFromRealSpeed(speed));

            SendSurgeData(data);
        }
        public static void SendRealSurgeSpeed(float speed)
        {
            SendSurgeSpeed(CurrentSurgeDevice.ConvertFromRealSpeed(speed));
        }
        /// <summary>
        /// Only changes speed outside emergency stop, and unlike SendSurgeData(float) it leaves the
        /// stop flag as it is.
        /// </summary>
        public static void SendSurgeSpeed(float speed)
        {
            if (!IsEmergencyStop())
            {
                Instance._wantedData.Speed = speed;
            }
        }
        /// <summary>
        /// Besides setting the surge, a successful send lowers the stop flag raised by StopMoving.
        /// </summary>
        public static void SendSurgeData(float surge)
        {
            if (!IsEmergencyStop())
            {
                Instance._forceStop = false;
                Instance._wantedData.Surge = surge;
            }
        }
        /// <summary>
        /// Speed is written before surge; during emergency stop both calls leave _wantedData
        /// unchanged.
        /// </summary>
        public static void SendSurgeData(SurgeData data)
        {
            SendSurgeSpeed(data.Speed);
            SendSurgeData(data.Surge);
        }
        public static void StopMoving()
        {
            Instance._forceStop = true;
        }

        /// <summary>
        /// True for Running, Initialization, ConnectionLost, EmergencyStop or Closing.
        /// </summary>
        public static bool IsFound()
        {
            return IsReady() || GetState() == State.Initialization || GetState() == State.ConnectionLost || GetState() == State.EmergencyStop || GetState() == State.Closing;
        }
        public static bool IsReady()
        {
            return GetState() == State.Running;
        }

        #region Internal
        /// <summary>
        /// Stores the initial data before activating the device so a later RestartResearch reuses
        /// it; without an instance nothing happens.
        /// </summary>
        internal static void Activate(SurgeData initialData)
        {
            if (Instance == null)
                return;


            Console.Log("[MotionVR+] Activation", "", Verbose);
            Instance._initialData = initialData;
            if (CurrentSurgeDevice != null)
                CurrentSurgeDevice.Activate();
        }
        /// <summary>
        /// Activates again only from Disconnected or Disabled; in any other state it just logs.
        /// </summary>
        internal static void RestartResearch()
        {
            Console.Log("[MotionVR+] Restart research", "", Verbose);
            if (Instance)
            {
                if (GetState() == State.Disconnected || GetState() == State.Disabled)
                    Activate(Instance._initialData);
            }
        }
        internal static State GetState()
        {
            return CurrentSurgeDevice?.GetState() ?? State.Disabled;
        }
        internal static bool IsClosing()
        {
            return GetState() == State.Closing;
        }
        internal static bool IsEmergencyStop()
        {
            return MotionVR_Manager.IsEmergencyStop();
        }
        internal static bool IsShutdownInProgress()
        {
            return Instance._shutdownInProgress;
        }
        internal static bool IsInitializationInProgress()
        {
            return GetState() == State.Initialization;
        }
        /// <summary>
        /// With manual control on, the input-driven data wins; otherwise the wanted data. A missing
        /// instance or null field falls back to surge 0, speed 1.
        /// </summary>
        public static SurgeData GetDataToSend()
        {
            var value = new SurgeData(0f, 1f);

            return !Instance
                ? value
                : MotionVR_Manager.ManualControlEnabled
                    ? Instance._dataFromInputs ?? value
                    : Instance._wantedData ?? value;
        }
        /// <summary>
        /// minTrigger is fixed to false, so surge is 1 while KeypadDivide or joystick button 3 is
        /// held and 0 otherwise; speed is always 1.
        /// </summary>
        internal static SurgeData GetDataFromInputs()
        {
            return new SurgeData(
                MotionVR_Manager.GetAxisRaw(false, Input.GetKey(KeyCode.KeypadDivide) || Input.GetKey(KeyCode.JoystickButton3), 0f, 1f, 0f),
                1f);
        }
        internal static SurgeData GetInitialData()
        {
            return Instance?._initialData ?? new SurgeData(0f, 1f);
        }

        internal static void SetSentData(SurgeData data)
        {
            Instance._sentData = new SurgeData(data);
        }
        #endregion

        #region OnApplicationQuit
        /// <summary>
        /// The shutdown flag is set before closing, so IsShutdownInProgress already reports true
        /// while the device closes.
        /// </summary>
        private void OnApplicationQuit()
        {
            _shutdownInProgress = true;
            if (CurrentSurgeDevice != null)
                CurrentSurgeDevice.CloseDevice();
        }
        #endregion
    }
}
