using System.Collections.Generic;
using LorreNix.PlatformPackage;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The MCT exercise with the device managers, the platform panel and the results.</summary>
        static void BuildExercise()
        {
            BuildDevices();
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.tag = "MainCamera";
            camera.transform.localPosition = new Vector3(0, 1.7f, 0);
            // An object standing on the platform: its tilt and height, relative to where it starts, move the platform.
            new GameObject("Platform").AddComponent<TransformToMotionMovements>();
            GameObject canvas = Ui.Canvas("Exercise");
            BuildPlatformPanel(canvas.transform);
            BuildMct(canvas.transform);
            BuildAnalysis();
        }

        /// <summary>
        /// The device managers, kept for the whole run: each device list is indexed by its settings
        /// enum, the plates and MotionVR entries of a device kind being the same component.
        /// </summary>
        static void BuildDevices()
        {
            var devices = new GameObject("Devices");

            var plates = devices.AddComponent<ForcePlateDevice_KFORCEPlates>();
            // Two plates 20 cm wide and 40 cm long, their origins 25 cm apart (sizes in mm).
            plates._platformModelSettings = new ForcePlateDevice_Base.PlatformSetting { platformSize = new Vector2(200, 400), platformSpace = new Vector2(250, 0) };
            plates._kalmanSettings = new ForcePlateDevice_Base.KalmanSettings();
            var amti = devices.AddComponent<ForcePlateDevice_AMTI>();
            amti._platformModelSettings = new ForcePlateDevice_Base.PlatformSetting { platformSize = new Vector2(400, 600), platformSpace = Vector2.zero };
            var staticVR = devices.AddComponent<StaticVR_Manager>();
            staticVR.forcePlateDevices = new List<ForcePlateDevice_Base> { plates, plates, amti };

            var motionVR = devices.AddComponent<DynamicPlatformDevice_MotionVR>();
            var motionSystem = devices.AddComponent<DynamicPlatformDevice_MotionSystem>();
            devices.AddComponent<MotionVR_Manager>().dynamicPlatformDevices = new List<DynamicPlatformDevice_Base> { motionVR, motionVR, motionSystem };

            devices.AddComponent<MotionVRPlus_Manager>().surgeDevice = devices.AddComponent<DynamicSurgeDevice_MotionVRPlus>();
            devices.AddComponent<DevicesActivation>();
        }
    }
}
