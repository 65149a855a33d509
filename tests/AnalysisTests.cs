using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LorreNix.PlatformPackage;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The posturographic analysis: its computation, and the recording and the report in the exercise scene.</summary>
    public class AnalysisTests : EngineTest
    {
        const string Block = "Exercise/Panel/MainPanel/AnalysisBlock/";

        /// <summary>A recording at 100 Hz, the real centre of pressure (mm) given by a function of time.</summary>
        static AnalysisResult Compute(int count, Func<float, Vector2> realCoP)
        {
            var result = new AnalysisResult();
            var data = new List<RecordedData>();
            DateTime start = DateTime.Now;
            for (int i = 0; i < count; i++)
            {
                float t = i / 100f;
                var sample = new RecordedData(start.AddSeconds(t), true, realCoP(t) / 100f, realCoP(t), false, new LogicalModifiers(0, 0, 0), false, 0f, new Vector3(0, 1.7f, 0), Quaternion.identity);
                data.Add(sample);
                result.UpdateSimpleResults(sample);
            }
            result.ComputeAdvancedResults(data);
            return result;
        }

        [Fact]
        public void TheSwayGivesItsMainFrequencyAmplitudeAndConfidenceEllipse()
        {
            // A sway of 1.5 Hz from side to side: the distance from the centre, which the spectrum
            // is taken of, swings at twice that.
            AnalysisResult sway = Compute(1000, t => new Vector2(20f * Mathf.Sin(2f * Mathf.PI * 1.5f * t), 0f));
            Assert.Equal(3f, sway.mainFrequency, 1);
            // The magnitudes are divided by the FFT's length (about 3380 / 16384 here), then rounded up for the graph's axis.
            Assert.Equal(1f, sway.maximalMagnitude);
            Assert.Equal(40f, sway.amplitude.x, 1);
            Assert.Equal(10f, sway.duration, 1);
            Assert.NotNull(sway.frequencyGraphTexture);

            // A circle of 10 mm: the ellipse's axes come from the spread of the distances to its
            // axes, 10 x 10 x (1/2 - 4/pi^2) each, times 4.6 for 90 %.
            AnalysisResult circle = Compute(1000, t => 10f * new Vector2(Mathf.Sin(2f * Mathf.PI * t), Mathf.Cos(2f * Mathf.PI * t)));
            Assert.Equal(Mathf.PI * 4.6f * 100f * (0.5f - 4f / (Mathf.PI * Mathf.PI)), circle.confidenceEllipseRealArea, 0);

            // A small sway of 1.5 Hz to the right of the centre: the spectrum is the distance's only,
            // and the amplitude is the sway's, not the distance from the centre.
            AnalysisResult aside = Compute(1000, t => new Vector2(10f + 2f * Mathf.Sin(2f * Mathf.PI * 1.5f * t), 0f));
            Assert.Equal(1.5f, aside.mainFrequency, 1);
            Assert.Equal(4f, aside.amplitude.x, 1);

            // Two samples at the same time: no speed out of them.
            var twice = new AnalysisResult();
            DateTime now = DateTime.Now;
            foreach (var sample in new[] { (now, 0f), (now.AddSeconds(0.01), 1f), (now.AddSeconds(0.01), 2f) })
                twice.UpdateSimpleResults(new RecordedData(sample.Item1, true, Vector2.zero, new Vector2(sample.Item2, 0f), false, new LogicalModifiers(0, 0, 0), false, 0f, new Vector3(0, 1.7f, 0), Quaternion.identity));
            Assert.False(float.IsInfinity(twice.angularSpeed));
        }

        [Fact]
        public void ARecordingLongerThanTheSpectrumKeepsItsFrequenciesAndItsDurationInTheReport()
        {
            // 220 s at 100 Hz: the spectrum takes its first 16384 samples.
            AnalysisResult result = Compute(22000, t => new Vector2(20f * Mathf.Sin(2f * Mathf.PI * 1.5f * t), 0f));
            Assert.Equal(3f, result.mainFrequency, 1);

            SFB.StandaloneFileBrowser.ChoosePath = prompt => Folder + "/long.pdf";
            LoadExercise();
            Analysis_Manager.Instance.computedResultCallback(result);
            Assert.True(RunUntil(() => File.Exists(Folder + "/long.pdf"), 10));
            Assert.StartsWith("00:03:39\n", Find<UnityEngine.UI.Text>("Report/Results/DataText").text);
        }

        [Fact]
        public void FewerThanSixtyFourSamplesAreReportedAndNoReportIsAskedFor()
        {
            AnalysisResult result = Compute(63, t => new Vector2(t, 0f));
            Assert.Contains("[Analysis] Not enought data for computation - 63 data recorded but the minimum is 64.", Log);
            Assert.Null(result.frequencyGraphTexture);
            Assert.Equal(0f, result.mainFrequency);

            // In the scene, a recording too short to compute is not exported, and quitting is not held up.
            SFB.StandaloneFileBrowser.ChoosePath = prompt => throw new InvalidOperationException("no report expected");
            LoadExercise();
            Analysis_Manager.StartRecording();
            Frames(3);
            Analysis_Manager.StopRecording();
            Assert.True(RunUntil(() => Analysis_Manager.GetState() == Analysis_Manager.State.Waiting, 5));
            Assert.True(Analysis_Manager.Instance.QuitAllowed());
        }

        static int Pages(string pdf) => Regex.Matches(File.ReadAllText(pdf), "/Type /Page ").Count;

        /// <summary>The plates under a swaying person, the exercise loaded, and a recording of 100 points started from its button; the report goes to the given file.</summary>
        StandIns RecordSway(string pdf)
        {
            SFB.StandaloneFileBrowser.ChoosePath = prompt => pdf;
            var devices = new StandIns(Folder);
            devices.Plates(File.ReadAllText(StandIns.Repository + "/stubs/devices/profiles/sway.txt"));
            LoadExercise();
            Assert.True(RunUntil(() => StaticVR_Manager.IsReady(), 15));
            Frames(2);
            Person("click " + Block + "StartRecording");
            Assert.Equal(Analysis_Manager.State.Recording, Analysis_Manager.GetState());
            Assert.True(RunUntil(() => Analysis_Manager.GetResult().statokinesigramGraphPoints.Count >= 100, 15));
            return devices;
        }

        [Fact]
        public void StartAndStopRecordTheSwayAndTheReportIsSavedAsAPdfPageACamera()
        {
            string pdf = Folder + "/report.pdf";
            using (RecordSway(pdf))
            {
                Person("click " + Block + "StopRecording");
                Assert.True(RunUntil(() => File.Exists(pdf), 10), "no report written: " + string.Join("\n", Regex.Matches(Log, "(Analysis|Anaysis|StaticVR\\]|Exception|Error)[^\n]*").Cast<Match>().Select(m => m.Value)));
                Assert.Equal(2, Pages(pdf));

                // Asked to quit during a second recording, the report's dialog cancelled: the quit goes on.
                SFB.StandaloneFileBrowser.ChoosePath = prompt => "";
                Person("click " + Block + "StartRecording");
                Assert.True(RunUntil(() => Analysis_Manager.GetResult().statokinesigramGraphPoints.Count >= 100, 15));
                Application.Quit();
                Assert.True(RunUntil(() => Engine.HasQuit, 30), "the application did not quit");
            }
        }

        [Fact]
        public void QuittingWhileRecordingComputesAndExportsBeforeTheApplicationQuits()
        {
            string pdf = Folder + "/report.pdf";
            using (RecordSway(pdf))
            {
                Application.Quit();
                Assert.True(RunUntil(() => Engine.HasQuit, 30), Log.Substring(Math.Max(0, Log.Length - 3000)));
                Assert.Equal(2, Pages(pdf));
                Assert.True(Log.IndexOf("[Analysis] Exportation done") < Log.IndexOf("[Analysis] Authorized closure"));
            }
        }
    }
}
