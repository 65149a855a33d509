/*
 * Drives the exercise scene and checks the MCT results on screen. A result set for one condition
 * fills its table row, colours its bars against the norms picked by the age typed in the menu, and
 * sets the left and right weight texts. A second test feeds plate data and waits for the smoothed
 * symmetry and centre-of-pressure display. A third checks the texture helpers that whiten
 * transparency and crop white edges, and the last presses Escape and expects two result images on
 * disk and a return to the menu.
 */
using System;
using System.IO;
using System.Linq;
using MCT;
using MCT.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The MCT's results, its live display, the saving of the result images, and quitting.</summary>
    public class ResultsTests : EngineTest
    {
        const string Results = "Exercise/MCT/Results/";

        /// <summary>
        /// Reads the text of one table cell by hierarchy path; rows and columns count from 0, so
        /// Cell(1, 0) is the first value of condition 1.
        /// </summary>
        static string Cell(int row, int column) => Find<Text>(Results + "Table/Rows/Row" + row + "/Cell" + column).text;

        /// <summary>
        /// Returns the names of a chart's bar children in hierarchy order, so index 1 is the bar
        /// for condition 1; the name tells which prefab the bar was cloned from.
        /// </summary>
        static string[] Bars(string chart) =>
            Player.Commands.Find(Results + "Charts/" + chart + "/Bars").transform.Cast<Transform>().Select(bar => bar.name).ToArray();

        [Fact]
        public void AResultFillsItsRowAndItsChartsAgainstTheNormsOfTheAgeRange()
        {
            Load(Player.Scenes.Menu);
            // Age 65 is meant to select the 60-69 norms, which the norm chart's value of 0.15 for
            // condition 1 confirms before any result is set.
            Person("type Menu/Panels/Panel_MCT/Age 65");
            Engine.LoadScene(Player.Scenes.Exercise);
            Frames(2);
            Assert.Equal(0.15f, Find<BarChart>(Results + "Charts/ReactionTimeLeftNorm").GetValueAt(1));

            var result = new Result
            {
                FootResults = (new OneFootResult { ReactionTime = 0.1f, VelocityTop = 12f, VelocityBottom = 0.25f },
                               new OneFootResult { ReactionTime = 0.3f, VelocityTop = 8f, VelocityBottom = 0.25f }),
                WeightSymmetry = 0.2f,
            }.EstimateVelocitiesFromFootResults();
            // Condition 1 receives the result, and Frames(2) lets the UI refresh before it is
            // read.
            ResultsSetter.Instance.SetResult(1, result);
            Frames(2);

            // Expected cells are both reaction times, then 20.00 and 0.50, which equal the feet's
            // top (12 + 8) and bottom (0.25 + 0.25) velocities summed, then the weight split,
            // where a symmetry of 0.2 gives 40 left and 60 right.
            Assert.Equal(new[] { "0.10", "0.30", "20.00", "0.50", "40", "60" }, Enumerable.Range(0, 6).Select(column => Cell(1, column)).ToArray());
            // Row 0 was never set and still shows 0.
            Assert.Equal("0", Cell(0, 0));
            // Condition 1 of the 60-69 norms: reaction time 0.15 s, top velocity 14, bottom velocity 1.
            Assert.Equal("BarBelow(Clone)", Bars("ReactionTimeLeft")[1]);
            // Against those norms, left 0.1 < 0.15 gives a bar below, right 0.3 > 0.15 gives one
            // above, top 20 > 14 gives one above and bottom 0.5 < 1 gives one below.
            Assert.Equal("BarAbove(Clone)", Bars("ReactionTimeRight")[1]);
            Assert.Equal("BarAbove(Clone)", Bars("VelocityTop")[1]);
            Assert.Equal("BarBelow(Clone)", Bars("VelocityBottom")[1]);
            Assert.Equal("40%", Find<Text>(Results + "WeightSymmetries/Condition1/Left").text);
            Assert.Equal("60%", Find<Text>(Results + "WeightSymmetries/Condition1/Right").text);
            // The paired charts share their maximum.
            Assert.Equal(Find<BarChart>(Results + "Charts/VelocityTop").maximumOverrideVal, Find<BarChart>(Results + "Charts/VelocityBottomNorm").maximumOverrideVal);

            // Fewer values than legends: a bar for each value.
            Find<BarChart>(Results + "Charts/ReactionTimeLeft").values = new System.Collections.Generic.List<float> { 0.1f, 0.2f };
            // One frame lets the chart rebuild its bars from the two new values.
            Frames(1);
            Assert.Equal(2, Bars("ReactionTimeLeft").Length);
        }

        [Fact]
        public void TheLiveDisplayFollowsTheWeightOnEachFoot()
        {
            using (var devices = new StandIns(Folder))
            {
                // Three quarters of the weight on the left foot, the left foot's pressure to its front.
                devices.Plates("0  30 30 0 0  5 5 5 5");
                LoadExercise();
                // The symmetry is smoothed: its value is waited for, then the texts that show it.
                Assert.True(RunUntil(() => Math.Round(Variables.Instance.Symmetry, 2) == -0.5, 15), "symmetry " + Variables.Instance.Symmetry);
                Assert.Equal("75%", Find<Text>("Exercise/MCT/SymmetryIndicator/Left").text);
                Assert.Equal("25%", Find<Text>("Exercise/MCT/SymmetryIndicator/Right").text);
                RectTransform left = Find<RectTransform>("Exercise/MCT/Plates/LeftPlate/COPLeft");
                // anchorMin.y above 0.99 puts the left dot at the plate's front edge, and x at 0.5
                // keeps it centred across.
                Assert.True(RunUntil(() => left.anchorMin.y > 0.99f, 3), "left centre of pressure " + left.anchorMin);
                Assert.Equal(0.5f, left.anchorMin.x, 2);
                // The weight repartition text is updated separately from the symmetry indicator,
                // so it is waited for as well.
                Assert.True(RunUntil(() => Find<Text>("Exercise/MCT/WeightRepartition/Left").text == "75%", 3));
            }
        }

        [Fact]
        public void WhiteningAndCroppingKeepTheDrawingOnly()
        {
            var texture = new Texture2D(6, 5);
            texture.SetPixels(Enumerable.Repeat(Color.clear, 30).ToArray());
            // The drawing fills columns 2 and 3 of rows 1 and 2, and every other pixel stays
            // transparent.
            texture.SetPixel(2, 1, Color.black);
            texture.SetPixel(3, 1, Color.black);
            texture.SetPixel(2, 2, Color.black);
            texture.SetPixel(3, 2, Color.red);

            texture.ApplyPixelOperation(PixelOperation.WhitenTransparency);
            // After whitening, the transparent corner pixel reads as opaque white.
            Assert.Equal((Color32)Color.white, texture.GetPixels32()[0]);

            texture.DeleteWhiteEdges();
            Assert.Equal(2, texture.width);
            Assert.Equal(2, texture.height);
            // Cropping leaves the 2x2 block, and GetPixels returns rows from the bottom up, so
            // (2,1), (3,1), (2,2), (3,2) read black, black, black, red.
            Assert.Equal(new Color[] { Color.black, Color.black, Color.black, Color.red }, texture.GetPixels());

            // Nothing but white: nothing to crop.
            var blank = new Texture2D(4, 3);
            blank.SetPixels(Enumerable.Repeat(Color.white, 12).ToArray());
            blank.DeleteWhiteEdges();
            Assert.Equal(4, blank.width);
            Assert.Equal(3, blank.height);
        }

        [Fact]
        public void EscapeOutsideTheLauncherSavesTheImagesByDateAndGoesBackToTheMenu()
        {
            // The folder is deleted first so that the two images counted afterwards come from this
            // run only.
            string saves = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/Solvira/Images Motor Control Test";
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
            LoadExercise();
            Frames(2);
            Person("key Escape");
            // The log is passed as the failure message in case the menu is never reached.
            Assert.True(RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == Player.Scenes.Menu, 20), Log);
            string[] images = Directory.GetFiles(saves, "*.png", SearchOption.AllDirectories);
            Assert.Equal(2, images.Length);
            // The table image's name carries the current date in yyyy-MM-dd form.
            Assert.Contains(images, path => Path.GetFileName(path).StartsWith("Motor Control Test_" + DateTime.Now.ToString("yyyy-MM-dd")) && path.EndsWith("_Table.png"));
            Assert.Contains(images, path => path.EndsWith("_Graphs.png"));
        }
    }
}
