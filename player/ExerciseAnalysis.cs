/*
 * Builds the posturographic analysis: an Analysis_Manager root object and a separate "Report"
 * canvas. Its Atom_PosturographicReport is wired to the result texts, the three graph images each
 * with a line renderer, and nine axis labels. Two cameras, each with its own render texture, are
 * handed to the report atom.
 */
using System.Linq;
using LorreNix.PlatformPackage;
using LorreNix.PlatformPackage.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The posturographic analysis: its manager, and the report canvas that two report cameras
        /// (one a page) render into their textures for the PDF.
        /// </summary>
        static void BuildAnalysis()
        {
            new GameObject("Analysis").AddComponent<Analysis_Manager>();

            GameObject report = Ui.Canvas("Report");
            var atom = report.AddComponent<Atom_PosturographicReport>();
            GameObject results = Ui.Node("Results", report.transform);
            atom.RecordData = Ui.Text("RecordData", results.transform, "");
            Ui.Text("DataLabels", results.transform,
                "Duration\n\n\nEllipse area (mm²)\nAmplitude X (mm)\nAmplitude Y (mm)\n\n\nAverage X (mm)\nAverage Y (mm)\nLinear speed (mm/s)\nAngular speed (°/s)\nMain frequency (Hz)");
            atom.DataText = Ui.Text("DataText", results.transform, "");
            GameObject graphs = Ui.Node("Graphs", report.transform);
            atom.FrequencyGraphImage = Ui.Add<RawImage>("FrequencyGraph", graphs.transform);
            atom.FrequencyGraph = atom.FrequencyGraphImage.gameObject.AddComponent<UILineRenderer>();
            // Nine labels, Magnitude0 to Magnitude8, start empty and are filled by the report
            // atom.
            atom.VerticalAxisLabels = Enumerable.Range(0, 9).Select(i => Ui.Text("Magnitude" + i, graphs.transform, "")).ToArray();
            atom.StatokinesigramGraphImage = Ui.Add<RawImage>("StatokinesigramGraph", graphs.transform);
            atom.StatokinesigramGraph = atom.StatokinesigramGraphImage.gameObject.AddComponent<UILineRenderer>();
            atom.StatokinesigramEllipseGraphImage = Ui.Add<RawImage>("StatokinesigramEllipseGraph", graphs.transform);
            atom.StatokinesigramElipseGraph = atom.StatokinesigramEllipseGraphImage.gameObject.AddComponent<UILineRenderer>();
            atom.reportCameras = new[] { "ReportCamera_Results", "ReportCamera_Graphs" }.Select(name =>
            {
                var camera = new GameObject(name).AddComponent<Camera>();
                // Each camera gets its own 1485x1050 texture with a 24-bit depth buffer.
                camera.targetTexture = new RenderTexture(1485, 1050, 24);
                return camera;
            }).ToArray();
        }
    }
}
