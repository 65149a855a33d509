using System;
using System.Collections.Generic;
using UnityEngine;
using LorreNix.GPv3Integration.Settings;


namespace LorreNix.PlatformPackage
{
    /// <summary>
    /// Manage StaticVR's use. At starts, it will use activate device referred in <see cref="LorreNix.GPv3Integration.Settings.ForcePlateDevice"/> in GPv3Integration Settings. 
    /// If <see cref="usage"/> is set at <see cref="Usage.Needed"/>, it will attempt to find a device independetely to which option is setted in GPv3Integration Settings. 
    /// If <see cref="usage"/> is set at <see cref="Usage.Possible"/> and none device is set in GPv3Integration Settings, the ForcePlate will not be activated, ForcePlate's topbar will not be visible
    /// and will not work suring gameplay.
    /// </summary>
    /// <see cref="Usage"/>
    /// <see cref="LorreNix.GPv3Integration.Settings.ForcePlateDevice"/>
    public class StaticVR_Manager : PersistentSingleton<StaticVR_Manager>
    {
        /// <summary>
        /// Is true once the application has started quitting.
        /// </summary>
        private bool _shutdownInProgress;

        /// <summary>
        /// Describes if StaticVR is used or just sometimes used.
        /// </summary>
        public Usage usage = Usage.Needed;

        /// <summary>
        /// Devices <see cref="LorreNix.GPv3Integration.Settings.ForcePlateDevice"/> can take.
        /// </summary>
        /// <seealso cref="LorreNix.GPv3Integration.Settings.ForcePlateDevice"/>
        public List<ForcePlateDevice_Base> forcePlateDevices = new List<ForcePlateDevice_Base>();

        [Header("Settings")]
        /// <summary>
        /// Represent time for transition from a CoP in -1,-1 to a CoP in 1,1.
        /// </summary>
        public float flexibleModeSmoothnessDuration = .25f;

        /// <summary>
        /// Used for determined Calibration.
        /// </summary>
        public float minimalWeight = 2;

        /// <summary>
        /// <see cref="CurrentForcePlateDevice"/>'s sensibility.
        /// </summary>
        public float sensitivity = 1;

        [Header("Debug")]
        /// <summary>
        /// Debug logs.
        /// </summary>
        public bool verbose = true;

        /// <summary>
        /// Return <see cref="StaticVR_Manager.verbose"/>Instance's use or not, return false if Instance does not exist.
        /// </summary>
        public static bool Verbose => Instance == null ? false : Instance.verbose;

        /// <summary>
        /// Getter returning the current device or null.
        /// </summary>
        public static ForcePlateDevice_Base CurrentForcePlateDevice => Instance == null ? null : (
            Instance.usage == Usage.Needed && DeviceSettings.GetForcePlateDevice() == ForcePlateDevice.NONE) ?
            Instance.forcePlateDevices[0] : DeviceSettings.GetForcePlateDevice() == ForcePlateDevice.NONE ? null : Instance.forcePlateDevices[(int)DeviceSettings.GetForcePlateDevice()];
        // Return the indexed CurrentForcePlateDevice sould one ForcePlateDevice be indexed.
        // Return null otherwise.

        #region Unity built-in functions
        /// <summary>
        /// Unity's Awake function, only used here for assigning callback for quitting and the current device set in GPv3 <see cref="LorreNix.GPv3Integration.Settings.DeviceSettings"/>.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // base.Awake will launch the actual singleton, if this one is a duplicated, the further code should not be reachable
            if (DuplicatedSingleton) { return; }
            // Set a callback to CurrentForcePlateDevice's Devices for WantsToQuit()
            if (CurrentForcePlateDevice != null)
                Application.wantsToQuit += CurrentForcePlateDevice.WantsToQuit;
            // If the CurrentForcePlateDevice is not null, which means it has as active device setted in GPv3
            if (CurrentForcePlateDevice != null)
                CurrentForcePlateDevice.Initialize();
        }
        /// <summary>
        /// Unity's Update function.
        /// </summary>
        private void Update()
        {
        }
        #endregion

        #region Functions
        /// <summary>
        /// Getter for state of the device.
        /// </summary>
        /// <returns>Return state of the current device</returns>
        public static State GetState()
        {
            return CurrentForcePlateDevice?.GetState() ?? State.Disabled;
        }

        /// <summary>
        /// Getter for Center of Pressure of the device, multiplied by <see cref="sensitivity"/>.
        /// </summary>
        /// <returns>Return CoP of the current device * sensitivity</returns>
        public static Vector2 GetCoP()
        {
            return ((CurrentForcePlateDevice?.GetCoP() ?? Vector2.zero) * Instance.sensitivity);
        }

        /// <summary>
        /// Getter for "RealCoP" in Cop, multiplied by sensitivity
        /// </summary>
        /// <returns>Return the "real" CoP of the current ForcePlateDevice</returns>
        public static Vector2 GetRealCoP()
        {
            return RealCoP(GetCoP());
        }

        /// <summary>
        /// Getter of the current weight for the device
        /// </summary>
        /// <returns>Return the weight of the current device, 0 if there is none</returns>
        public static float GetWeight()
        {
            return CurrentForcePlateDevice?.GetWeight() ?? 0;
        }

        /// <summary>
        /// Returns if a device is initialized (even if not readied)
        /// </summary>
        /// <returns>Returns true if the device is either ready, initializing or in error with devices</returns>
        public static bool IsFound()
        {
            return IsReady() || GetState() == State.Initialization || GetState() == State.ConnectionLost || GetState() == State.EmergencyStop || GetState() == State.Closing;
        }

        /// <summary>
        /// Return if a device is initialized and ready to perform tests
        /// </summary>
        /// <returns>Returns true if the device is ready to run, false otherwise</returns>
        public static bool IsReady()
        {
            return GetState() == State.Running;
        }

        /// <summary>
        /// Checks whether the measured weight is out of a plausible range.
        /// </summary>
        /// <returns>Returns true if the computed weight is inconsistent, false if it is consistent</returns>
        public static bool InconsistantWeight()
        {
            return GetWeight() < -10f || GetWeight() > 500f;
        }
        
        /// <summary>
        /// Getter for KForce device <see cref="ForcePlateDevice_KFORCEPlates"/>
        /// </summary>
        /// <returns>Return raw CoP of the current KForcePlates</returns>
        public static Vector2? GetRawCoP()
        {
            return ForcePlateDevice_KFORCEPlates.Current?.GetRawCoP();
        }

        /// <summary>
        /// Getter for Left Center of Pressure. Used only with KForcePlates
        /// </summary>
        /// <returns>Return the Cop of the left KForcePlates</returns>
        public static Vector2? GetLeftCoP()
        {
            return ForcePlateDevice_KFORCEPlates.Current?.GetLeftPlatformCoP();
        }

        /// <summary>
        /// Getter of the raw Center of Pressure of the left KForcePlates
        /// </summary>
        /// <returns>The raw Center of Pressure of the left KForcePlates if present, null otherwise</returns>
        public static Vector2? GetRawLeftCoP()
        {
            return ForcePlateDevice_KFORCEPlates.Current?.GetLeftPlatform()?.GetRawCoP();
        }


        /// <summary>
        /// Getter for Right Center of pressure. Used only with KForcePlates
        /// </summary>
        /// <returns>Return the Cop of the right KForcePlates</returns>
        public static Vector2? GetRightCoP()
        {
            return ForcePlateDevice_KFORCEPlates.Current?.GetRightPlatformCoP();
        }

        /// <summary>
        /// Getter of the raw Center of Pressure of the right KForcePlates
        /// </summary>
        /// <returns>The raw Center of Pressure of the right KForcePlates if present, null otherwise</returns>
        public static Vector2? GetRawRightCoP()
        {
            return ForcePlateDevice_KFORCEPlates.Current?.GetRightPlatform()?.GetRawCoP();
        }

        /// <summary>
        /// Getter for left weight. Used only with KForcePlates.
        /// </summary>
        /// <returns>Return the Weight of left KForcePlates</returns>
        public static float? GetLeftWeight()
        {
            return ForcePlateDevice_KFORCEPlates.Current?.GetLeftPlatformWeight(PlatformWeightFlag.Total);
        }

        /// <summary>
        /// Getter for right weight. Used only with KForcePlates.
        /// </summary>
        /// <returns>Return the Weight of right KForcePlates</returns>
        public static float? GetRightWeight()
        {
            return ForcePlateDevice_KFORCEPlates.Current?.GetRightPlatformWeight(PlatformWeightFlag.Total);
        }

        internal static void Activate()
        {
            Console.Log("[StaticVR] Activation", "", Verbose);

            if (CurrentForcePlateDevice != null)
                CurrentForcePlateDevice.Activate();
        }
        internal static void RestartResearch()
        {
            Console.Log("[StaticVR] Restart research", "", Verbose);

            if (GetState() == State.Disconnected || GetState() == State.Disabled)
                Activate();
        }

        /// <summary>
        /// Function for calling <see cref="ForcePlateDevice_Base.Tare"/>.
        /// </summary>
        internal static void Tare()
        {
            if (CurrentForcePlateDevice != null)
                CurrentForcePlateDevice.Tare();
        }

        /// <summary>
        /// Getter for <see cref="_shutdownInProgress"/>
        /// </summary>
        internal static bool IsShutdownInProgress()
        {
            return Instance._shutdownInProgress;
        }

        /// <summary>
        /// Return CoP in parameter, clamped by -1 and 1.
        /// </summary>
        /// <param name="unclampedCoP"></param>
        /// <returns></returns>
        internal static Vector2 ClampCoP(Vector2 unclampedCoP)
        {
            return new Vector2(Mathf.Clamp(unclampedCoP.x, -1, 1), Mathf.Clamp(unclampedCoP.y, -1, 1));
        }

        internal static Vector2 RealCoP(Vector2 relativeCoP)
        {
            return CurrentForcePlateDevice?.RealCoP(relativeCoP) ?? Vector2.zero;
        }

        internal static Vector2 RelativeCoP(Vector2 realCoP)
        {
            return CurrentForcePlateDevice?.RelativeCoP(realCoP) ?? Vector2.zero;
        }

        internal static Vector2 GetFlexibleModeCoP()
        {
            return (CurrentForcePlateDevice?.GetFlexibleModeCoP() ?? Vector2.zero) * Instance.sensitivity;
        }

        internal static float GetFlexibleModeSmoothness()
        {
            return Instance.flexibleModeSmoothnessDuration;
        }

        internal static void SetFlexibleModeSmoothness(float value)
        {
            Instance.flexibleModeSmoothnessDuration = value;
        }
        #endregion Functions

        // Launched when Unity is closed.
        private void OnApplicationQuit()
        {
            _shutdownInProgress = true;
            if (CurrentForcePlateDevice != null)
                CurrentForcePlateDevice.CloseDevice();
        }
    }
}
