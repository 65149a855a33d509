/*
 * Loads the exercise scene with StandIns plates and ports and checks its platform panel. It covers
 * the connection states and popups of each device, the weight in the common settings' units, and
 * the tare popup for an implausible weight. It also checks that sliders, toggles and presets write
 * the managers' static values, and covers the start blocker, the sliding panel, the FPS counter
 * and the French texts. Values set through the UI are read from MotionVR_Manager and
 * StaticVR_Manager at once, while labels are read a frame later.
 */
using System.IO;
using LorreNix.GPv3Integration.Settings;
using LorreNix.PlatformPackage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The platform panel of the exercise scene.</summary>
    public class PanelTests : EngineTest
    {
        /// <summary>
        /// Path prefixes joined with child names for Find, Shown and the scripted actions.
        /// </summary>
        const string Main = "Exercise/Panel/MainPanel/";
        const string MotionVRSettings = "Exercise/Panel/SubPanel/SubPanel_MotionVRBlock/";

        [Fact]
        public void StatesAndWeightFollowTheDevicesInTheCommonSettingsUnits()
        {
            using (var devices = new StandIns(Folder))
            {
                // The eight readings of 10 sum to the 80 kg expected below.
                devices.Plates("0  10 10 10 10  10 10 10 10");
                LoadExercise();
                Assert.True(RunUntil(() => Shown(Main + "StaticVRBlock/StaticVRState/Connected"), 15), "plates not shown connected");
                // No MotionVR port is given, so the MotionVR stays searching and its connection
                // popup shows, while the MotionVR+ one does not.
                Assert.True(Shown(Main + "MotionVRBlock/MotionVRState/Searching"));
                Assert.False(Shown(Main + "StaticVRBlock/StaticVRState/RetryButton"));
                Assert.True(Shown("Exercise/Panel/ConnectionIssueMotionVR"));
                Assert.False(Shown("Exercise/Panel/ConnectionIssueMotionVRPlus"));
                Text weight = Find<Text>(Main + "StaticVRBlock/StaticVRFeedback/Weight");
                Assert.True(RunUntil(() => weight.text == "Weight: 80.00 kg", 5), weight.text);

                // The unit system changes at run time without a reload: 80 kg × 2.20462 ≈ 176.37
                // lbs.
                CommonSettings.Singleton.localization.unitSystem = "imperial";
                Assert.True(RunUntil(() => weight.text == "Weight: 176.37 lbs", 2), weight.text);
            }
        }

        [Fact]
        public void APlausibleWeightIsRequiredOrTheTareIssueShowsIt()
        {
            using (var devices = new StandIns(Folder))
            {
                // Eight readings of 80 give 640 kg, which must raise the tare popup showing that
                // weight.
                devices.Plates("0  80 80 80 80  80 80 80 80");
                LoadExercise();
                Assert.True(RunUntil(() => Shown("Exercise/Panel/TareIssue"), 15), "no tare issue for 640 kg");
                Text label = Find<Text>("Exercise/Panel/TareIssue/WeightLabel");
                Assert.True(RunUntil(() => label.text == "640.00 kg", 3), label.text);

                Person("click Exercise/Panel/TareIssue/TareButton");
                Assert.True(RunUntil(() => !Shown("Exercise/Panel/TareIssue"), 5));
            }
        }

        [Fact]
        public void SlidersTogglesAndPresetsSetTheManagersValues()
        {
            using (var devices = new StandIns(Folder))
            {
                devices.Plates("0  10 10 10 10  10 10 10 10");
                devices.Port("COM8");
                StandIns.Link("/dev/ttyUSB_tCOM8", Folder + "/\\\\.\\COM8");
                LoadExercise();
                Assert.True(RunUntil(() => Shown(MotionVRSettings + "FrontSlider") && Shown("Exercise/Panel/SubPanel/SubPanel_StaticVRBlock/Sensitivity"), 15), "settings not shown");
                Frames(2);

                Person("set " + MotionVRSettings + "FrontSlider 0.8");
                // The factor is set as soon as the slider moves, but its label needs one more
                // frame.
                Assert.Equal(0.8f, MotionVR_Manager.FactorFront, 3);
                Frames(1);
                Assert.Equal("Front 80%", Find<Text>(MotionVRSettings + "FrontText").text);
                Person("toggle " + MotionVRSettings + "ManualControl on");
                Assert.True(MotionVR_Manager.ManualControlEnabled);

                Person("set Exercise/Panel/SubPanel/SubPanel_StaticVRBlock/Sensitivity 150");
                // The slider's percentage is divided by 100: 150 gives a sensitivity of 1.5, shown
                // with two decimals.
                Assert.Equal(1.5f, StaticVR_Manager.Instance.sensitivity, 3);
                Frames(1);
                Assert.Equal("Sensitivity: 150.00%", Find<Text>("Exercise/Panel/SubPanel/SubPanel_StaticVRBlock/SensitivityText").text);

                Person("click " + MotionVRSettings + "Preset75");
                Frames(2);
                // The preset button stays disabled while the factors ramp to 0.75 and is enabled
                // again once they get there.
                Assert.False(Find<Button>(MotionVRSettings + "Preset75").interactable);
                Assert.True(RunUntil(() => MotionVR_Manager.FactorGlobal == 0.75f && MotionVR_Manager.FactorRear == 0.75f, 5),
                    "global " + MotionVR_Manager.FactorGlobal + " rear " + MotionVR_Manager.FactorRear);
                Assert.True(RunUntil(() => Find<Button>(MotionVRSettings + "Preset75").interactable, 1), "preset still ramping");
                Assert.Equal("Global: 75%", Find<Text>(MotionVRSettings + "AmplitudeText").text);
            }
        }

        [Fact]
        public void TheStartBlockerAndTheConnectionPopupsFollowTheNeededPlatforms()
        {
            LoadExercise();
            // The MotionVR is needed and still searching: the start button stays hidden.
            var blocker = new GameObject("Blocker", typeof(RectTransform)).AddComponent<StartButtonBlocker>();
            new GameObject("Blocked").transform.SetParent(blocker.transform);
            blocker.startButton = new GameObject("Start", typeof(RectTransform));
            Frames(2);
            Assert.True(Shown(Main + "MotionVRBlock/MotionVRState/Searching"));
            Assert.False(blocker.startButton.activeSelf);

            // Without a force plates popup, the MotionVR's shows.
            Find<LorreNix.PlatformPackage.UI.PopupsManager>("Exercise/Panel").ConnectionIssueStaticVR = null;
            Frames(2);
            Assert.True(Shown("Exercise/Panel/ConnectionIssueMotionVR"));
        }

        [Fact]
        public void ThePanelSlidesTheFrameRateTogglesAndTextsFollowTheLanguage()
        {
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(DataFolder + "/common.settings",
                "{\"localization\":{\"language\":\"fr\",\"dateFormat\":\"dmy\",\"unitSystem\":\"metric\"}}");
            LoadExercise();
            Frames(2);
            // The French settings give "Recherche..." for the searching label, read two frames
            // after the load.
            Assert.Equal("Recherche...", Find<Text>(Main + "MotionVRBlock/MotionVRState/Searching").text);

            RectTransform main = Find<RectTransform>("Exercise/Panel/MainPanel");
            Assert.Equal(0f, main.anchoredPosition.x);
            Person("click Exercise/Panel/OpenCloseButton");
            // The panel starts at x 0 and, after the button, slides to at least 512.
            Assert.True(RunUntil(() => main.anchoredPosition.x >= 512f, 2), "the panel did not slide closed: " + main.anchoredPosition);

            // The counter starts hidden; the F key shows it, and its text then begins with a
            // colour tag.
            Assert.False(Shown("Exercise/FPSCounter/Value"));
            Person("key F");
            Frames(1);
            Assert.True(RunUntil(() => Find<Text>("Exercise/FPSCounter/Value").text.StartsWith("<color=#"), 2));
        }
    }
}
