/*
 * Keeps the hardware configuration: which steering wheel, force plates and dynamic platform are
 * attached, along with force-plate baselines, a room ceiling height and a research field. The
 * devices are stored as lower-case strings and parsed into enums on every read. One shared
 * instance is reached through Singleton, which on first access imports through FileLoader or else
 * builds defaults and saves them at once. The static setters and the *Detected methods change
 * fields on that instance and always call FileLoader.SaveDeviceSettings afterwards, so each change
 * is written immediately. Each detection method overwrites only the prior values it lists and
 * leaves any other value as it was.
 */
using Assets.FileDownloader;
using AssetProvider;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using LorreNix.GPv3Integration.Settings;
using LorreNix.PlatformPackage;
using UnityEngine;
using Ookii.Dialogs;
using DG.Tweening;

namespace LorreNix.GPv3Integration.Settings
{
    [Serializable]
    public class DeviceSettings
    {
        [Serializable]
        public class Devices
        {
            /// <summary>
            /// The stored strings are lower-cased enum member names, the same form the detection
            /// methods write through ToString().ToLowerInvariant().
            /// </summary>
            [SerializeField]
            [JsonProperty]
            [JsonRequired]
            public string steeringWheel = "thrustmaster_t150";
            [SerializeField]
            [JsonProperty]
            [JsonRequired]
            public string forcePlate = "kforce_plates";
            [SerializeField]
            [JsonProperty]
            [JsonRequired]
            public string dynamicPlatform = "motionvr";

            public SteeringWheelDevice GetSteeringWheelDevice() => EnumParser.Parse(steeringWheel, SteeringWheelDevice.THRUSTMASTER_T150);
            public ForcePlateDevice GetForcePlateDevice() => EnumParser.Parse(forcePlate, ForcePlateDevice.KFORCE_PLATES);
            public DynamicPlatformDevice GetDynamicPlatformDevice() => EnumParser.Parse(dynamicPlatform, DynamicPlatformDevice.MOTIONVR);
        }

        [Serializable]
        public class KFORCESettings
        {
            /// <summary>
            /// Also assigned in the constructor, so a new instance always has two non-null
            /// baselines.
            /// </summary>
            public TickInformation leftBaseline = new TickInformation();
            public TickInformation rightBaseline = new TickInformation();

            public KFORCESettings()
            {
                leftBaseline = new TickInformation();
                rightBaseline = new TickInformation();
            }
        }
        [Serializable]
        public class Room
        {
            public float ceilingHeight = -1f;
        }
        [Serializable]
        public class Research
        {
            public string researchImpulsionDevice = "";
        }

        [NonSerialized]
        private static DeviceSettings _singleton = null;

        /// <summary>
        /// Current DeviceSettings singleton. It will be automatically created with default values if it does not exist. 
        /// This singleton will update itself by importing headsetGP/device_settings.json file.
        /// This singleton will automatically refresh itself if a headsetGP/device_settings.json is added in Solvira-Data or it's parent folders.
        /// </summary>
        public static DeviceSettings Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    // A successful import must already have assigned _singleton through the
                    // setter, because the next line reads it.
                    if (FileLoader.ImportDeviceSettings(true))
                    {
                        Console.Log("[DeviceSettings] Settings imported !", _singleton.ToString());
                    }
                    else
                    {
                        _singleton = new DeviceSettings();
                        Debug.LogWarning(
                            "[DeviceSettings] Settings created from default !" +
                            $"\n{_singleton.ToString()}"
                        );
                        // Unlike the other settings classes, the fallback path saves the defaults,
                        // so a settings file exists after the first run.
                        FileLoader.SaveDeviceSettings();
                    }
                }

                return _singleton;
            }

            set
            {
                _singleton = value;
            }
        }

        /// <summary>
        /// The constructor fills these sections, but an explicit JSON null would leave one null;
        /// the static getters and baseline setters check for that.
        /// </summary>
        public Devices devices = null;
        public KFORCESettings KFORCE = null;
        public Room room = null;
        public Research research = null;

        public DeviceSettings()
        {
            devices = new Devices();
            KFORCE = new KFORCESettings();
            room = new Room();
            research = new Research();
        }

        /// <summary>
        /// Guards against null at each step. With devices missing, the wheel falls back to its
        /// usual default while the plates and platform fall back to NONE. A fresh Devices instead
        /// names a device for all three.
        /// </summary>
        public static SteeringWheelDevice GetSteeringWheelDevice() => Singleton?.devices?.GetSteeringWheelDevice() ?? SteeringWheelDevice.THRUSTMASTER_T150;
        public static ForcePlateDevice GetForcePlateDevice() => Singleton?.devices?.GetForcePlateDevice() ?? ForcePlateDevice.NONE;
        public static DynamicPlatformDevice GetDynamicPlatformDevice() => Singleton?.devices?.GetDynamicPlatformDevice() ?? DynamicPlatformDevice.NONE;


        /// <summary>
        /// A null baseline is ignored. A missing KFORCE section is recreated before the assignment,
        /// and the whole file is saved on every call.
        /// </summary>
        public static void SetLeftBaseLine(TickInformation baseLine)
        {
            if (baseLine == null) return;
            if (Singleton.KFORCE == null) Singleton.KFORCE = new KFORCESettings();
            Singleton.KFORCE.leftBaseline = baseLine;
            FileLoader.SaveDeviceSettings();
        }

        public static void SetRightBaseLine(TickInformation baseLine)
        {
            if (baseLine == null) return;
            if (Singleton.KFORCE == null) Singleton.KFORCE = new KFORCESettings();

            Singleton.KFORCE.rightBaseline = baseLine;
            FileLoader.SaveDeviceSettings();
        }

        public static void StaticVRDetected()
        {
            // Sets the plates only when none are configured and keeps any existing choice; the
            // save runs either way.
            if (GetForcePlateDevice() == ForcePlateDevice.NONE)
                Singleton.devices.forcePlate = ForcePlateDevice.KFORCE_PLATES.ToString().ToLowerInvariant();

            FileLoader.SaveDeviceSettings();
        }
        public static void MotionVRDetected()
        {
            // The platform is replaced only from NONE or MOTIONSYSTEM, and the plates only from
            // NONE or the value StaticVRDetected writes. Calling StaticVRDetected first and this
            // method second ends with this method's plates, while the reverse order gives the same
            // result because StaticVRDetected then finds the plates already set.
            if (GetDynamicPlatformDevice() == DynamicPlatformDevice.NONE ||
                GetDynamicPlatformDevice() == DynamicPlatformDevice.MOTIONSYSTEM)
            {
                Singleton.devices.dynamicPlatform = DynamicPlatformDevice.MOTIONVR.ToString().ToLowerInvariant();
            }

            if (GetForcePlateDevice() == ForcePlateDevice.NONE ||
                GetForcePlateDevice() == ForcePlateDevice.KFORCE_PLATES)
            {
                Singleton.devices.forcePlate = ForcePlateDevice.MOTIONVR_PLATES.ToString().ToLowerInvariant();
            }

            FileLoader.SaveDeviceSettings();
        }
        public static void MotionVRPlusDetected()
        {
            // This method also replaces the platform that MotionVRDetected writes, while
            // MotionVRDetected never replaces this one, so calling both in either order ends on
            // this method's platform.
            if (GetDynamicPlatformDevice() == DynamicPlatformDevice.NONE ||
                GetDynamicPlatformDevice() == DynamicPlatformDevice.MOTIONSYSTEM ||
                GetDynamicPlatformDevice() == DynamicPlatformDevice.MOTIONVR)
            {
                Singleton.devices.dynamicPlatform = DynamicPlatformDevice.MOTIONVRPLUS.ToString().ToLowerInvariant();
            }

            if (GetForcePlateDevice() == ForcePlateDevice.NONE ||
                GetForcePlateDevice() == ForcePlateDevice.KFORCE_PLATES)
            {
                Singleton.devices.forcePlate = ForcePlateDevice.MOTIONVR_PLATES.ToString().ToLowerInvariant();
            }

            FileLoader.SaveDeviceSettings();
        }

        public static void MotionSystemDetected()
        {
            // Between this method and the two above, each replaces the others' platform values, so
            // the platform ends as set by whichever ran last.
            if (GetDynamicPlatformDevice() == DynamicPlatformDevice.NONE ||
                GetDynamicPlatformDevice() == DynamicPlatformDevice.MOTIONVR ||
                GetDynamicPlatformDevice() == DynamicPlatformDevice.MOTIONVRPLUS)
            {
                Singleton.devices.dynamicPlatform = DynamicPlatformDevice.MOTIONSYSTEM.ToString().ToLowerInvariant();
            }

            if (GetForcePlateDevice() == ForcePlateDevice.NONE ||
                GetForcePlateDevice() == ForcePlateDevice.KFORCE_PLATES)
            {
                Singleton.devices.forcePlate = ForcePlateDevice.MOTIONVR_PLATES.ToString().ToLowerInvariant();
            }

            FileLoader.SaveDeviceSettings();
        }

        public override string ToString()
        {
            return
                $" - SteeringWheelDevice: {devices.GetSteeringWheelDevice().ToString()}\n" +
                $" - ForcePlateDevice: {devices.GetForcePlateDevice().ToString()}\n" +
                $" - DynamicPlatformDevice: {devices.GetDynamicPlatformDevice().ToString()}";
        }
    }
}
