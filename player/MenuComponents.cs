using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorreNix.Menu;
using MCT;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The "Files" tab: the file dialog samples (open a text file and show it, save a text, save an
        /// image), and a graph of the MCT norms (top velocity by condition, one curve per age range).
        /// </summary>
        static void BuildFilesPanel(Transform panel)
        {
            Text output = Ui.Text("FileContent", panel, "");
            Ui.Button("OpenText", panel, "Open a text file").gameObject.AddComponent<CanvasSampleOpenFileText>().Set("Title", "Open a text file")
                .Set("Extension", "txt").Set("output", output);
            Ui.Button("SaveText", panel, "Save a text file").gameObject.AddComponent<CanvasSampleSaveFileText>().Set("Title", "Save a text file")
                .Set("FileName", "sample").Set("Extension", "txt");
            Ui.Button("SaveImage", panel, "Save an image").gameObject.AddComponent<CanvasSampleSaveFileImage>().Set("Title", "Save an image")
                .Set("FileName", "sample").Set("Extension", "png");

            Graduation graduation = Engine.CreatePrefab(() => Ui.Node("Graduation", null)).AddComponent<Graduation>();
            graduation.Set("_text", Ui.Text("Value", graduation.transform, ""));
            GameObject node = Ui.Node("NormsGraph", panel);
            Ui.Text("Title", node.transform, "Top velocity norms by condition (one curve per age range)");
            var graph = node.AddComponent<Graph>();
            graph._verticalGraduationDispenser = Ui.Node("VerticalAxis", node.transform).AddComponent<GraduationDispenser>()
                .Set("_graduationPrefab", graduation).Set("_direction", GraduationDispenser.Direction.DownToUp);
            graph._horizontalGraduationDispenser = Ui.Node("HorizontalAxis", node.transform).AddComponent<GraduationDispenser>()
                .Set("_graduationPrefab", graduation).Set("_direction", GraduationDispenser.Direction.LeftToRight).Set("_format", "F0");
            var ranges = (AgeRange[])System.Enum.GetValues(typeof(AgeRange));
            // RelativeSize as the graph's OnValidate sets it in the editor.
            graph.Set("_UILineRenderers", ranges.Select(range => Ui.Add<UILineRenderer>("Curve" + range, node.transform)).Select(line => { line.RelativeSize = true; return line; }).ToList());
            // The graph has no data in the scene: the scene's loader gives it the norms once it is awake.
            panel.GetComponentInParent<MainMenu>().StartCoroutine(Plot(graph, ranges));
        }

        static IEnumerator Plot(Graph graph, AgeRange[] ranges)
        {
            yield return null;
            for (int curve = 0; curve < ranges.Length; curve++)
            {
                float[] norms = Variables.GetNorms(ranges[curve], ResultSection.MeanVelocity_Top);
                for (int condition = 0; condition < norms.Length; condition++)
                    graph.Add(curve, new Vector2(condition, norms[condition]), false);
            }
            graph.RefreshDisplay();
        }
    }
}
