/*
 * Drives the menu scene through the player's commands and reads back what the scene shows. OpenTab
 * reloads the menu before every test, so no test sees another's state. The file dialog is replaced
 * by setting StandaloneFileBrowser.ChoosePath: a path chooses that file, and an empty string acts
 * as a cancelled dialog. The remaining tests check the norms graph's graduations and curves, the
 * header laid out for two screen sizes, and the shortcuts window dragged and clamped to the
 * screen.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using SFB;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

namespace Tests
{
    /// <summary>The menu's file dialog samples, its norms graph and its layout helpers.</summary>
    public class ComponentTests : EngineTest
    {
        const string Files = "Menu/Panels/Panel_Files/";

        /// <summary>
        /// Loads the menu afresh, running its first frame, then clicks the tab button named Button_
        /// plus the given name.
        /// </summary>
        void OpenTab(string name)
        {
            Load(Player.Scenes.Menu);
            Person("click Menu/Tabs/Button_" + name);
            // The panel shows on the next frame, its Start runs on the one after.
            Frames(2);
        }

        [Fact]
        public void OpenTextShowsTheChosenFileAndACancelledDialogLoadsNothing()
        {
            // The accented text checks that the file's characters come back unchanged in the
            // panel.
            File.WriteAllText(Folder + "/note.txt", "Séance du matin");
            OpenTab("Files");
            // An empty path is a cancelled dialog, so the content field has to stay empty.
            StandaloneFileBrowser.ChoosePath = prompt => "";
            Person("click " + Files + "OpenText");
            Frames(2);
            Assert.Equal("", Find<UnityEngine.UI.Text>(Files + "FileContent").text);

            StandaloneFileBrowser.ChoosePath = prompt => Folder + "/note.txt";
            Person("click " + Files + "OpenText");
            // The file is loaded over several frames, so the test polls for up to 2 seconds rather
            // than stepping a fixed count.
            Assert.True(RunUntil(() => Find<UnityEngine.UI.Text>(Files + "FileContent").text == "Séance du matin", 2));
        }

        [Fact]
        public void SaveButtonsWriteATextAndARedSquareToTheChosenPaths()
        {
            OpenTab("Files");
            StandaloneFileBrowser.ChoosePath = prompt => Folder + "/saved.png";
            Person("click " + Files + "SaveImage");
            // Reading the bytes first lets the Bitmap decode from memory rather than hold the file
            // by its path.
            using (var image = new Bitmap(new MemoryStream(File.ReadAllBytes(Folder + "/saved.png"))))
            {
                Assert.Equal(new Size(100, 100), image.Size);
                // Pixel (50, 99) lies on the image's last row, so the red fill has to reach the
                // bottom edge; the expected colour is opaque pure red.
                Assert.Equal(System.Drawing.Color.FromArgb(255, 255, 0, 0), image.GetPixel(50, 99));
            }

            StandaloneFileBrowser.ChoosePath = prompt => Folder + "/saved.txt";
            Person("click " + Files + "SaveText");
            Assert.NotEmpty(File.ReadAllText(Folder + "/saved.txt"));
        }

        [Fact]
        public void TheNormsGraphIsGraduatedBetweenItsMinAndMaxAndItsCurvesAreRelative()
        {
            OpenTab("Files");
            string[] Graduations(string axis) => Player.Commands.Find(Files + "NormsGraph/" + axis).GetComponentsInChildren<UnityEngine.UI.Text>().Select(text => text.text).ToArray();
            // The vertical axis runs from 6 to 18 in steps of 2, giving 7 labels with one decimal;
            // the horizontal axis gives whole numbers from 0 to 5.
            Assert.Equal(new[] { "6.0", "8.0", "10.0", "12.0", "14.0", "16.0", "18.0" }, Graduations("VerticalAxis"));
            Assert.Equal(new[] { "0", "1", "2", "3", "4", "5" }, Graduations("HorizontalAxis"));

            // An empty range clears the graduations, and they come back with the range.
            var vertical = Find<GraduationDispenser>(Files + "NormsGraph/VerticalAxis");
            float max = vertical.Max;
            // Setting Max equal to Min leaves a range of zero width.
            vertical.Max = vertical.Min;
            Frames(1);
            Assert.Empty(Graduations("VerticalAxis"));
            vertical.Max = max;
            Frames(1);
            Assert.Equal(7, Graduations("VerticalAxis").Length);
            // The same values laid out the other way.
            vertical.DirectionValue = GraduationDispenser.Direction.UpToDown;
            Frames(1);
            // Laid out from top to bottom, the lowest value, 6.0, is anchored at the top
            // (anchorMin.y of 1).
            Assert.Equal(1f, vertical.GetComponentsInChildren<Graduation>().Single(g => g.GetComponentInChildren<UnityEngine.UI.Text>().text == "6.0").GetComponent<RectTransform>().anchorMin.y);
            // Steps of a tenth reach the end of the range.
            Assert.Equal(11, StepUtilities.GetGraduations(0f, 1f, 11).Count);

            // Collects the points of every line renderer under the graph; the expected 18 are
            // written as 3 x 6.
            Vector2[] points = Player.Commands.Find(Files + "NormsGraph").GetComponentsInChildren<UILineRenderer>().SelectMany(line => line.Points).ToArray();
            Assert.Equal(3 * 6, points.Length);
            // Relative curves span exactly 0 to 1 on both axes, whatever the norms' own units.
            Assert.Equal(0f, points.Min(point => point.x));
            Assert.Equal(1f, points.Max(point => point.x));
            Assert.Equal(0f, points.Min(point => point.y));
            Assert.Equal(1f, points.Max(point => point.y));
        }

        [Fact]
        public void HeaderAndQuitButtonAreLaidOutForTheScreenSize()
        {
            // The screen size is set before the scene loads, so the first layout uses 1280 x 720.
            Engine.ScreenWidth = 1280;
            Engine.ScreenHeight = 720;
            Load(Player.Scenes.Menu);
            Frames(1);
            // The logo is 15 % of the screen height: 720 x 0.15 = 108 here and 1080 x 0.15 = 162
            // below. The texts start just after it at x = 108, and their width is the rest of the
            // screen: 1280 − 108 = 1172 here and 1920 − 162 = 1758 below.
            Assert.Equal("(108.0, 108.0)", Find<RectTransform>("Menu/Header/Logo").sizeDelta.ToString());
            Assert.Equal("(108.0, 0.0)", Find<RectTransform>("Menu/Header/Texts").anchoredPosition.ToString());
            Assert.Equal("(1172.0, 108.0)", Find<RectTransform>("Menu/Header/Texts").sizeDelta.ToString());
            Assert.Equal("(107.0, 0.0)", Find<RectTransform>("Menu/QuitButton/Icon").anchoredPosition.ToString());

            // The screen command resizes the window; two frames let the layout catch up.
            Person("screen 1920 1080");
            Frames(2);
            Assert.Equal("(162.0, 162.0)", Find<RectTransform>("Menu/Header/Logo").sizeDelta.ToString());
            Assert.Equal("(1758.0, 162.0)", Find<RectTransform>("Menu/Header/Texts").sizeDelta.ToString());
        }

        [Fact]
        public void TheShortcutsWindowFollowsTheDragAndStopsAtTheScreenEdge()
        {
            Engine.ScreenWidth = 1280;
            Engine.ScreenHeight = 720;
            OpenTab("Shortcuts");
            RectTransform window = Find<RectTransform>("Menu/Panels/Panel_Shortcuts");
            Person("drag Menu/Panels/Panel_Shortcuts 100 50");
            Frames(1);
            Assert.Equal(new Vector2(100, 50), window.anchoredPosition);
            Person("drag Menu/Panels/Panel_Shortcuts 5000 -5000");
            Frames(1);
            // The far drag is clamped to 1280 / 2 − 300 = 340 and −720 / 2 + 150 = −210, rather
            // than following to (5000, −5000).
            Assert.Equal(new Vector2(1280 / 2 - 300, -720 / 2 + 150), window.anchoredPosition);
        }
    }
}
