/*
 * Drives the MCT exercise end to end and in parts. One test takes a trial through the state
 * machine with StandIns plates and an SCN6 server, and checks the states tagged "[MCT]" in the
 * log, the server's commands, the result stored in Variables and the trial markers under
 * Exercise/MCT. Others step ConditionChoice by hand over six conditions, check that a cleared
 * ProgressBar ends empty, and check the result computations: velocities, condition averages, the
 * JSON export and the reaction time. The state checks depend on log order, so States() is read
 * again after each wait.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MCT;
using MCT.StateMachine;
using MCT.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The MCT exercise: its trials, from Start on, and the computation of a trial's result.</summary>
    public class MctTests : EngineTest
    {
        /// <summary>
        /// Path prefix of the exercise's UI objects, joined to child names in Find, Shown and the
        /// scripted clicks.
        /// </summary>
        const string Mct = "Exercise/MCT/";

        /// <summary>
        /// State names in the order the log records them, taken from the word after each "[MCT] ".
        /// A state entered twice appears twice, which the counts of ConditionChoice and
        /// PatientStabilization below rely on.
        /// </summary>
        List<string> States() => Regex.Matches(Log, @"\[MCT\] (\w+)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();

        [Fact]
        public void ATrialRunsFromStartThroughTheTranslationToItsValidationAndCanBeInterruptedAndRedone()
        {
            Scn6Server();
            using (var devices = new StandIns(Folder))
            {
                devices.Plates(File.ReadAllText(StandIns.Repository + "/stubs/devices/profiles/mct.txt"));
                devices.Port("COM9");
                Load(Player.Scenes.Menu);
                Person("type Menu/Panels/Panel_MCT/Height 175");
                Person("type Menu/Panels/Panel_MCT/Age 45");
                Person("click Menu/Panels/Panel_MCT/StartButton");
                Frames(2);
                Person("click " + Mct + "StartButton");

                // The failure message lists the states reached, to show where the trial stopped.
                Assert.True(RunUntil(() => Shown(Mct + "ValidationPopup"), 40), string.Join(" ", States()));
                Assert.Equal(new[] { "WaitingConnections", "ConditionChoice", "InitTranslation", "PatientPositionning", "RandomDelay", "Pretesting", "Translation", "PatientStabilization", "Validation" }, States());
                // Small backward translation for 175 cm: 1.18 cm, from there back to 0.
                string log = ServerLog();
                // The first backward move must come before the last return to position 0, so a
                // return logged only before the move fails the check.
                Assert.True(log.IndexOf("MOVE_SCN6 -1182") >= 0 && log.IndexOf("MOVE_SCN6 -1182") < log.LastIndexOf("MOVE_SCN6 0"), log);
                Assert.NotNull(Variables.Instance.GetResult(0, 0));
                // One of three trials is done, so the popup offers the second.
                Assert.Equal("Next trial (2/3)", Find<Text>(Mct + "ValidationPopup/Title").text);
                Assert.True(Shown(Mct + "Conditions/Condition0/Trial0/Done"));

                Person("click " + Mct + "ValidationPopup/ValidateButton");
                Assert.True(RunUntil(() => Shown(Mct + "InterruptionButton"), 20));
                Person("click " + Mct + "InterruptionButton");
                Assert.True(RunUntil(() => Shown(Mct + "InterruptionPopup"), 2));
                Person("click " + Mct + "InterruptionPopup/RedoButton");
                // The third ConditionChoice follows the redo: the first opened the first trial and
                // the second followed the validation.
                Assert.True(RunUntil(() => States().Count(s => s == "ConditionChoice") == 3, 2));
                // From the ninth state, Validation, on: the second trial starts, is interrupted
                // during RandomDelay, and the redo goes back to ConditionChoice.
                Assert.Equal(new[] { "Validation", "ConditionChoice", "InitTranslation", "PatientPositionning", "RandomDelay", "Interrupting", "ConditionChoice" },
                    States().Skip(8).Take(7).Concat(States().Skip(15)).ToArray());
                // The redo keeps the second trial (Trial1) loading instead of moving on to Trial2.
                Assert.True(Shown(Mct + "Conditions/Condition0/Trial1/Loading"));
                Assert.False(Shown(Mct + "Conditions/Condition0/Trial2/Loading"));

                // Interrupted while the patient stabilizes: the trial is neither done nor counted.
                Assert.True(RunUntil(() => States().Count(s => s == "PatientStabilization") == 2, 40), string.Join(" ", States()));
                Person("click " + Mct + "InterruptionButton");
                Assert.True(RunUntil(() => Shown(Mct + "InterruptionPopup"), 2));
                // Index (0, 1) matches the Condition0/Trial1 marker; no result is stored for it.
                Assert.Null(Variables.Instance.GetResult(0, 1));
                Assert.False(Shown(Mct + "Conditions/Condition0/Trial1/Done"));
            }
        }

        [Fact]
        public void TrialsFollowTheProtocolsConditionsAndARedoKeepsTheTrial()
        {
            LoadExercise();
            // The six conditions in path order, as ConditionChoice reads them from SharedData. The
            // other sources stay null, since only the trial choice and the translation goal are
            // exercised.
            List<Condition> conditions = Enumerable.Range(0, 6).Select(i => Find<Condition>(Mct + "Conditions/Condition" + i)).ToList();
            var data = new SharedData(null, null, null, null, null, null, conditions,
                new List<LineRendererDrawer> { Find<LineRendererDrawer>(Mct + "Plates/LeftPlate/TraceLeft") });
            var visited = new List<string>();
            // Each Enter moves on one trial, three per condition, unless RedoTrial is set. At step
            // 4 it stays on 1.0, so the eighteen steps end on 5.1 rather than 5.2.
            for (int step = 0; step < 18; step++)
            {
                if (step == 4) data.RedoTrial = true;
                new ConditionChoice(data).Enter();
                visited.Add(data.CurrentConditionIndex + "." + data.CurrentTrialIndex);
            }
            Assert.Equal("0.0 0.1 0.2 1.0 1.0 1.1 1.2 2.0 2.1 2.2 3.0 3.1 3.2 4.0 4.1 4.2 5.0 5.1", string.Join(" ", visited));
            // Entering with RedoTrial set clears it, so one redo repeats one trial only.
            Assert.False(data.RedoTrial);

            // The last trial: large forward, and nothing after it.
            new ConditionChoice(data).Enter();
            // The nineteenth Enter reaches 5.2, the third trial of the sixth condition.
            Assert.Equal(TranslationInfo.Amplitudes.Large, data.GetCurrentTranslationInfo().Amplitude);
            Assert.True(data.ConditionIsForward);
            Assert.Null(data.GetNextTranslationInfo());

            // Condition 2 is the large backward translation: it starts from its own distance.
            data.CurrentConditionIndex = 2;
            Assert.False(data.ConditionIsForward);
            // 0.5527 × 170 × sin 3.2° ≈ 93.96 × 0.0558 ≈ 5.245, compared to four decimals.
            Assert.Equal(0.5527f * 170f * Mathf.Sin(3.2f * Mathf.Deg2Rad), InitTranslation.ComputeInitTranslationGoal(data), 4);
        }

        [Fact]
        public void AClearedProgressBarEmptiesWhileItWasStillFilling()
        {
            var bar = new GameObject("ProgressBar", typeof(RectTransform), typeof(Image)).AddComponent<ProgressBar>();
            Frames(1);
            bar.TweenTo(0.8f);
            Frames(5);
            bar.Clear();
            // The tweens run on real time: the filling one would end after the emptying one.
            RunUntil(() => false, 1.5f);
            Assert.Equal(0f, bar.GetComponent<RectTransform>().anchorMax.x);
        }

        [Fact]
        public void VelocitiesOfShortSegmentsAveragesAndTheExportFollowTheResultsRules()
        {
            // Backward differences: a segment of two samples has one velocity.
            List<Record<float>> velocities = Computer.ComputeVelocities2(new[] { new Record<float> { Time = 0f, Value = 0f }, new Record<float> { Time = 0.5f, Value = 1f } });
            // (1 − 0) / (0.5 − 0) = 2, given for the second sample only.
            Assert.Equal(2f, velocities.Single().Value);

            // A condition's average keeps every value of its trials.
            var trial = new OneFootResult { ReactionTime = 0.2f, EndPhaseTime = 1f, VelocityTop = 4f, VelocityBottom = 2f };
            // trial * 2f doubles each value, so the left end-phase times 1 and 2 average to 1.5.
            var average = Variables.ComputeConditionAveragedResult(new[] { new Result { FootResults = (trial, trial) }, new Result { FootResults = (trial * 2f, trial) } });
            Assert.Equal(1.5f, average.FootResults.Left.EndPhaseTime);

            // The exported JSON is the same whatever the machine's culture.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // fr-FR writes 0.25 as "0,25"; the export must still hold numbers that JSON reads back
            // as 0.25.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            try
            {
                var json = Newtonsoft.Json.Linq.JObject.Parse(new Result { FootResults = (trial, trial), WeightSymmetry = 0.25f }.ToJson());
                Assert.Equal(0.25f, (float)json["weight_symmetry"]);
                Assert.Equal(0.2f, (float)json["left"]["reaction_time"]);
            }
            finally
            {
                // The culture belongs to the thread, so it is restored even when an assertion
                // fails, for the tests that run after.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AReactionAHundredAndFiftyMillisecondsAfterThePretestStartGivesThatReactionTime()
        {
            // The centre of pressure, recorded from the pretest start at 100 Hz, slows down to a stop
            // at 0.65 s (0.15 s after the 0.5 s pretest) and then moves back.
            var records = new List<Record<Vector2>>();
            // 200 samples at 0.01 s cover 0 to 1.99 s.
            for (int i = 0; i < 200; i++)
            {
                float t = i / 100f;
                // Before 0.65 s a parabola rises to 0 with zero slope. After it, a half cosine
                // climbs to 0.3 by 1.15 s, where Mathf.Min holds it.
                float y = t < 0.65f ? -0.2f * (t - 0.65f) * (t - 0.65f) : 0.15f * (1f - Mathf.Cos(Mathf.Min(t - 0.65f, 0.5f) / 0.5f * Mathf.PI));
                records.Add(new Record<Vector2> { Time = t, Value = new Vector2(0f, y) });
            }
            // Found within the computation's resampling step (0.05 s).
            Assert.InRange(Computer.ComputeReactionTime(records, false).Value - 0.5f, 0.1f, 0.2f);
        }
    }
}
