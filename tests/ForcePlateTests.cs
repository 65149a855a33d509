using System.IO;
using LorreNix.GPv3Integration.Settings;
using LorreNix.PlatformPackage;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The KFORCE plates in the exercise scene, against the plates stand-in.</summary>
    public class ForcePlateTests : EngineTest
    {
        // Left plate: 40 kg front right, 20 kg rear right; right plate: 20 kg on each sensor.
        const string Asymmetric = "0  0 40 0 20  20 20 20 20";

        /// <summary>
        /// Streamed values are floats, so comparisons allow a tolerance, 0.01 unless one is given.
        /// </summary>
        static bool Near(float a, float b, float tolerance = 0.01f) => Mathf.Abs(a - b) <= tolerance;

        [Fact]
        public void BothPlatesAreFoundAndStreamTheirWeightAndCentreOfPressure()
        {
            using (var devices = new StandIns(Folder))
            {
                devices.Plates(Asymmetric);
                LoadExercise();
                Assert.True(RunUntil(() => StaticVR_Manager.GetState() == LorreNix.PlatformPackage.State.Running, 15), "the plates were not found");
                // 140 is 40 + 20 on the left plate plus 4 x 20 on the right.
                Assert.True(RunUntil(() => Near(StaticVR_Manager.GetWeight(), 140f, 0.5f), 5), "weight " + StaticVR_Manager.GetWeight());

                Vector2 left = StaticVR_Manager.GetRawLeftCoP().Value, right = StaticVR_Manager.GetRawRightCoP().Value;
                // All of the left plate's load is on its right side, so x = 1. Its y is (40 front
                // − 20 rear) / 60 = 1/3. The right plate is evenly loaded, so its centre sits at
                // (0, 0).
                Assert.True(Near(left.x, 1f) && Near(left.y, 1f / 3f), "left " + left);
                Assert.True(Near(right.x, 0f) && Near(right.y, 0f), "right " + right);
                // Finding the plates also records the plate type in the settings and writes
                // devices.settings.
                Assert.Equal(ForcePlateDevice.KFORCE_PLATES, DeviceSettings.GetForcePlateDevice());
                Assert.True(File.Exists(LocalFolder + "/devices.settings"));
            }
        }

        [Fact]
        public void TareMakesTheCurrentLoadTheBaselineAndSavesIt()
        {
            using (var devices = new StandIns(Folder))
            {
                devices.Plates(Asymmetric);
                LoadExercise();
                // The wait is 15 s because it also covers finding the plates.
                Assert.True(RunUntil(() => Near(StaticVR_Manager.GetWeight(), 140f, 0.5f), 15));

                Person("click Exercise/Panel/MainPanel/StaticVRBlock/StaticVRFeedback/TareButton");

                Assert.True(RunUntil(() => Near(StaticVR_Manager.GetWeight(), 0f, 0.5f), 5), "weight after tare " + StaticVR_Manager.GetWeight());
                // No weight on either plate: the symmetry is even.
                Assert.True(RunUntil(() => StaticVR_Manager.GetLeftWeight() == 0f && StaticVR_Manager.GetRightWeight() == 0f, 5));
                Assert.Equal((0.5f, 0.5f), MCT.StatokinesigramManager.GetWeightSymmetryPercentage());
                // The left plate's front right baseline is the 40 kg from the profile, also
                // written as JSON to devices.settings.
                Assert.Equal(40f, DeviceSettings.Singleton.KFORCE.leftBaseline.frontRight);
                Assert.Contains("\"frontRight\": 40.0", File.ReadAllText(LocalFolder + "/devices.settings"));
            }
        }

        [Fact]
        public void APlateThatStopsSendingIsLostAndFoundAgain()
        {
            using (var devices = new StandIns(Folder))
            {
                // The left plate is unplugged from 4 s to 9 s.
                devices.Plates("0  10 10 10 10  10 10 10 10\n4  10 10 10 10  10 10 10 10\n4.01  x x x x  10 10 10 10\n9  x x x x  10 10 10 10\n9.01  10 10 10 10  10 10 10 10");
                LoadExercise();
                Assert.True(RunUntil(() => StaticVR_Manager.GetState() == LorreNix.PlatformPackage.State.Running, 15));
                // A lost plate may be reported as ConnectionLost or go straight back to Searching;
                // either state passes.
                Assert.True(RunUntil(() => StaticVR_Manager.GetState() == LorreNix.PlatformPackage.State.ConnectionLost
                    || StaticVR_Manager.GetState() == LorreNix.PlatformPackage.State.Searching, 10), "the lost plate was not noticed");
                Assert.True(RunUntil(() => StaticVR_Manager.GetState() == LorreNix.PlatformPackage.State.Running, 15), "the plate was not found again");
                // After reconnection all eight sensors read 10, so the weight is 80.
                Assert.True(RunUntil(() => Near(StaticVR_Manager.GetWeight(), 80f, 0.5f), 5));
            }
        }

        [Fact]
        public void QuittingStopsTheFlowsAndClosesThePortsBeforeTheApplicationQuits()
        {
            using (var devices = new StandIns(Folder))
            {
                devices.Plates(Asymmetric);
                LoadExercise();
                Assert.True(RunUntil(() => StaticVR_Manager.GetState() == LorreNix.PlatformPackage.State.Running, 15));

                // Quit runs frames until the engine has quit, so the log checked below is
                // complete.
                Quit();

                Assert.Contains("[StaticVR] Enter State_Closure", Log);
                Assert.Contains("[StaticVR - Left] Thread closed", Log);
                Assert.Contains("[StaticVR - Right] Thread closed", Log);
                Assert.True(devices.Logged("[plate left] data flow stopped"));
                Assert.Contains("[StaticVR] Authorized closure", Log);
            }
        }
    }
}
