/*
 * Keeps the logical modifiers for the dynamic platform device picked in DeviceSettings and exposes
 * them through static members of a persistent singleton. Modifiers come from one of three sources:
 * keyboard/joystick input refreshed every frame, the centre of pressure from StaticVR_Manager in
 * flexible mode, or values pushed through SendModifiers/SendRawModifiers. GetLogicalModifierToSend
 * chooses among them in that order of priority. The static Factor properties read and write
 * scaling fields held on the selected device. Emergency stop combines the device's reported state
 * with a flag latched by SetEmergencyStop, and it blocks new modifiers from being stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using LorreNix.GPv3Integration.Settings;

namespace LorreNix.PlatformPackage
{
    public class MotionVR_Manager : PersistentSingleton<MotionVR_Manager>
    {

        public Usage usage = Usage.Needed;

        /// <summary>
        /// Indexed by the integer value of the DynamicPlatformDevice setting, so entries must be in
        /// that enum's order; entry 0 is also the fallback when usage is Needed and the setting is
        /// NONE.
        /// </summary>
        public List<DynamicPlatformDevice_Base> dynamicPlatformDevices = new List<DynamicPlatformDevice_Base>();

        #region Debug
        [Header("Debug")]
        public bool verbose = true;
        #endregion

        #region Hidden
        /// <summary>
        /// Set by SendModifiers with factors applied or by SendRawModifiers as given; returned only
        /// when neither manual nor flexible mode is on.
        /// </summary>
        protected LogicalModifiers _wantedModifier;
        protected LogicalModifiers _sentModifier;
        /// <summary>
        /// Rebuilt every frame by Update; used, after factors, when manual control is on.
        /// </summary>
        protected LogicalModifiers _logicalModifiersFromInputs;
        protected bool _flexibleModeEnabled;
        protected bool _manualControlEnabled;

        private bool _shutdownInProgress = false;
        private bool _isEmergencyStopEnabled = false;
        /// <summary>
        /// Set by ForceHeightInEmergency; SetEmergencyStop resets it to null each time it runs.
        /// </summary>
        private float? _emergencyOverrideHeight = null;

        #endregion

        #region Static
        /// <summary>
        /// The getter returns false without an instance; the setter needs one.
        /// </summary>
        public static bool FlexibleModeEnabled
        {
            get
            {
                return Instance
                    ? Instance._flexibleModeEnabled
                    : false;
            }
            set { Instance._flexibleModeEnabled = value; }
        }
        public static bool ManualControlEnabled
        {
            get
            {
                return Instance
                    ? Instance._manualControlEnabled
                    : false;
            }
            set { Instance._manualControlEnabled = value; }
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
        /// <summary>
        /// Setting writes the same value to the global factor and all six directional ones, so 0.5
        /// makes every factor 0.5. Without a device the getter returns 0 and the setter does
        /// nothing.
        /// </summary>
        public static float FactorGlobal
        {
            get
            {
                return CurrentDynamicPlatformDevice?._factorGlobal ?? 0f;
            }
            set
            {
                if (CurrentDynamicPlatformDevice != null)
                {
                    CurrentDynamicPlatformDevice._factorGlobal = CurrentDynamicPlatformDevice._factorFront = CurrentDynamicPlatformDevice._factorRear
                        = CurrentDynamicPlatformDevice._factorLeft = CurrentDynamicPlatformDevice._factorRight
                        = CurrentDynamicPlatformDevice._factorBottom = CurrentDynamicPlatformDevice._factorTop = value;
                }
            }
        }
        public static float FactorFront
        {
            get
            {
                return CurrentDynamicPlatformDevice?._factorFront ?? 0f;
            }
            set
            {
                if (CurrentDynamicPlatformDevice != null)
                {
                    CurrentDynamicPlatformDevice._factorFront = value;
                }
            }
        }
        public static float FactorRear
        {
            get
            {
                return CurrentDynamicPlatformDevice?._factorRear ?? 0f;
            }
            set
            {
                if (CurrentDynamicPlatformDevice != null)
                {
                    CurrentDynamicPlatformDevice._factorRear = value;
                }
            }
        }
        public static float FactorLeft
        {
            get
            {
                return CurrentDynamicPlatformDevice?._factorLeft ?? 0f;
            }
            set
            {
                if (CurrentDynamicPlatformDevice != null)
                {
                    CurrentDynamicPlatformDevice._factorLeft = value;
                }
            }
        }
        public static float FactorRight
        {
            get
            {
                return CurrentDynamicPlatformDevice?._factorRight ?? 0f;
            }
            set
            {
                if (CurrentDynamicPlatformDevice != null)
                {
                    CurrentDynamicPlatformDevice._factorRight = value;
                }
            }
        }
        /// <summary>
        /// The getter caps the stored value at 1, so a stored 1.3 reads as 1, while the setter
        /// stores any value unchanged.
        /// </summary>
        public static float FactorTop
        {
            get
            {
                return Mathf.Min(CurrentDynamicPlatformDevice?._factorTop ?? 0f, 1f);
            }
            set
            {
                if (CurrentDynamicPlatformDevice != null)
                {
                    CurrentDynamicPlatformDevice._factorTop = value;
                }
            }
        }
        public static float FactorBottom
        {
            get
            {
                return Mathf.Min(CurrentDynamicPlatformDevice?._factorBottom ?? 0f, 1f);
            }
            set
            {
                if (CurrentDynamicPlatformDevice != null)
                {
                    CurrentDynamicPlatformDevice._factorBottom = value;
                }
            }
        }

        /// <summary>
        /// Returns null without an instance. When the setting is NONE it returns entry 0 (with a
        /// warning) if usage is Needed, and null otherwise. Any other setting is used as a list
        /// index.
        /// </summary>
        public static DynamicPlatformDevice_Base CurrentDynamicPlatformDevice
        {
            get
            {
                if (Instance == null)
                    return null;
                else if(Instance.usage == Usage.Needed && DeviceSettings.GetDynamicPlatformDevice() == DynamicPlatformDevice.NONE)
                {
                    Debug.LogWarning("DynamicPlatformDevice.NONE detected");
                    return Instance.dynamicPlatformDevices[0];
                }
                else if(DeviceSettings.GetDynamicPlatformDevice() == DynamicPlatformDevice.NONE)
                    return null;
                else
                    return Instance.dynamicPlatformDevices[(int)DeviceSettings.GetDynamicPlatformDevice()];
            }
        }
        #endregion

        protected override void Awake()
        {
            base.Awake();

            if (DuplicatedSingleton)
                return;

            // Both device steps are skipped when the selection above returns null.
            if (CurrentDynamicPlatformDevice != null)
                Application.wantsToQuit += CurrentDynamicPlatformDevice.WantsToQuit;
            _logicalModifiersFromInputs = new LogicalModifiers(0f, 0f, 0f);
            if (CurrentDynamicPlatformDevice != null)
                CurrentDynamicPlatformDevice.Initialize();
        }

        private void Update()
        {
            _logicalModifiersFromInputs = GetModifiersFromInputs();
        }

        public static LogicalModifiers GetSentModifiers()
        {
            return !Instance || Instance._sentModifier == null
                ? new LogicalModifiers(0f, 0f, 0f)
                : Instance._sentModifier;
        }

        /// <summary>
        /// Factors are applied here once, so GetLogicalModifierToSend returns the stored value
        /// without scaling it again; with no device the modifiers are stored as given.
        /// </summary>
        public static void SendModifiers(LogicalModifiers modifiers)
        {
            if (!IsEmergencyStop())
                Instance._wantedModifier = CurrentDynamicPlatformDevice?.ApplyFactors(modifiers) ?? modifiers;
        }
        public static void SendRawModifiers(LogicalModifiers modifiers)
        {
            if (!IsEmergencyStop())
                Instance._wantedModifier = modifiers;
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
        internal static void Activate()
        {
            Console.Log("[MotionVR] Activation", "", Verbose);
            if (CurrentDynamicPlatformDevice != null)
                CurrentDynamicPlatformDevice.Activate();
        }
        internal static void RestartResearch()
        {
            Console.Log("[MotionVR] Restart research", "", Verbose);
            // Reactivates only from Disconnected or Disabled; any other state just logs.
            if (GetState() == State.Disconnected || GetState() == State.Disabled)
                Activate();
        }
        internal static State GetState()
        {
            return CurrentDynamicPlatformDevice?.GetState() ?? State.Disabled;
        }
        internal static void SetFactorPreset(float percentage)
        {
            if (CurrentDynamicPlatformDevice != null)
                CurrentDynamicPlatformDevice.SetFactorPreset(percentage);
        }
        internal static bool IsPresetCoroutineRunning()
        {
            return CurrentDynamicPlatformDevice?.IsPresetCoroutineRunning() ?? false;
        }
        /// <summary>
        /// Clears any forced height before latching the flag, so a height must be forced again
        /// after each call.
        /// </summary>
        internal static void SetEmergencyStop()
        {
            Console.Log("[MotionVR] Emergency stop", "", Verbose);
            Instance._emergencyOverrideHeight = null;
            Instance._isEmergencyStopEnabled = true;
        }
        internal static bool IsClosing()
        {
            return GetState() == State.Closing;
        }
        /// <summary>
        /// True when the device reports EmergencyStop or SetEmergencyStop has latched the flag;
        /// MotionVRPlus_Manager also uses this check.
        /// </summary>
        internal static bool IsEmergencyStop()
        {
            return GetState() == State.EmergencyStop || Instance._isEmergencyStopEnabled;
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
        /// Priority is manual control, then flexible mode, then the wanted modifiers. The first two
        /// have factors applied here; the third already had them applied in SendModifiers. Zeros
        /// come back when there is no instance or nothing was sent.
        /// </summary>
        internal static LogicalModifiers GetLogicalModifierToSend()
        {
            if (!Instance)
                return new LogicalModifiers(0f, 0f, 0f);

            if (ManualControlEnabled)
                return CurrentDynamicPlatformDevice.ApplyFactors(Instance._logicalModifiersFromInputs);
            else if (FlexibleModeEnabled)
                return CurrentDynamicPlatformDevice.ApplyFactors(GetModifiersFromStaticVR());

            return Instance._wantedModifier ?? new LogicalModifiers(0f, 0f, 0f);
        }

        /// <summary>
        /// The third component is -1 for KeypadMinus or joystick button 4, 1 for KeypadPlus or
        /// button 5, and 0 otherwise. Minus wins if both are held.
        /// </summary>
        internal static LogicalModifiers GetModifiersFromInputs()
        {
            return new LogicalModifiers(
                Input.GetAxisRaw("Vertical"),
                Input.GetAxisRaw("Horizontal"),
                GetAxisRaw(Input.GetKey(KeyCode.KeypadMinus) || Input.GetKey(KeyCode.JoystickButton4), Input.GetKey(KeyCode.KeypadPlus) || Input.GetKey(KeyCode.JoystickButton5), -1f, 1f, 0f));
        }
        /// <summary>
        /// minTrigger is checked first, so with both triggers true the result is min.
        /// </summary>
        internal static float GetAxisRaw(bool minTrigger, bool maxTrigger, float min, float max, float defaultValue)
        {
            if (minTrigger)
                return min;
            else if (maxTrigger)
                return max;

            return defaultValue;
        }
        /// <summary>
        /// The clamped CoP is swapped so y fills the first component and x the second, in the same
        /// order as the Vertical/Horizontal axes in GetModifiersFromInputs; the third is 0.
        /// </summary>
        internal static LogicalModifiers GetModifiersFromStaticVR()
        {
            var flexibleModeCoP = StaticVR_Manager.ClampCoP(StaticVR_Manager.GetFlexibleModeCoP());
            return new LogicalModifiers(flexibleModeCoP.y, flexibleModeCoP.x, 0f);
        }

        internal static void SetSentLogicalModifiers(LogicalModifiers logicalModifiers)
        {
            Instance._sentModifier = new LogicalModifiers(logicalModifiers);
        }

        /// <summary>
        /// The MOTIONSYSTEM device or a ceiling under 1.8 returns 1 at once. Otherwise, with an
        /// amplitude of 0.2, the simulator height is 0.45 and the total is 2.25. A ceiling of 2.25
        /// gives an excess of 0.05, so InverseLerp(0, 0.1, 0.05) is 0.5 and the factor is 0.5. A
        /// ceiling of 2.3 gives a negative excess and a factor of 1.
        /// </summary>
        internal static float GetMaximalHeaveFactor()
        {
            if (DeviceSettings.GetDynamicPlatformDevice() == DynamicPlatformDevice.MOTIONSYSTEM || DeviceSettings.Singleton.room.ceilingHeight < 1.8f)
                return 1f;

            float simulatorHeight = 0.2f + 0.05f + (CurrentDynamicPlatformDevice?.MaxHeaveAmplitude ?? 0f);
            float patientDefaultHeight = 1.80f; //Default height if not defined in GPv3 inputs
            Debug.LogWarning("Patient height is not defined and set to 1m80 by default. Please get it from the GPv3 inputs.");
            float theoreticalHeight = simulatorHeight + patientDefaultHeight;
            // The excess is the amount by which simulator plus person would rise above the ceiling
            // minus 0.05. A result over 0 lowers the factor, reaching 0 once it equals half the
            // amplitude.
            float excessHeight = theoreticalHeight - (DeviceSettings.Singleton.room.ceilingHeight - 0.05f);

            float result = 1f - Mathf.InverseLerp(0f, (CurrentDynamicPlatformDevice?.MaxHeaveAmplitude ?? 0) / 2f, excessHeight);
            if (excessHeight > 0)
                Debug.Log("Low ceiling height detected : " + DeviceSettings.Singleton.room.ceilingHeight + ". Max factor set to " + result);
            
            return result;
        }

        /// <summary>
        /// Ignored without an instance; GetEmergencyOverridedHeight returns null until this is
        /// called.
        /// </summary>
        internal static void ForceHeightInEmergency(float heightValue)
        {
            if (Instance != null)
                Instance._emergencyOverrideHeight = heightValue;
        }
        internal static float? GetEmergencyOverridedHeight()
        {
            return Instance?._emergencyOverrideHeight;
        }

        internal static LogicalModifiers ApplyFactors(LogicalModifiers modifiers)
        {
            return CurrentDynamicPlatformDevice?.ApplyFactors(modifiers) ?? modifiers;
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
            if (CurrentDynamicPlatformDevice != null)
                CurrentDynamicPlatformDevice.CloseDevice();
        }
        #endregion
    }
}
