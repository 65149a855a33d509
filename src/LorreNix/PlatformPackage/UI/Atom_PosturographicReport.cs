/*
 * Turns an analysis result into a PDF report. Start registers ComputedResults as the manager's
 * result callback and switches the report cameras off. When a result arrives, the user picks a
 * save path. ExportResult then fills the report canvas, lets the cameras render it into their
 * target textures, reads each one back and writes one image page per camera. StartExportation and
 * StopExportation bracket the whole export, including a cancelled dialog. If a shutdown was
 * pending, the app quits once the export ends.
 */
using Ookii.Dialogs;
using SFB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace LorreNix.PlatformPackage.UI
{
    public class Atom_PosturographicReport : MonoBehaviour
    {
        public Camera[] reportCameras;

        public Text RecordData;
        public UILineRenderer FrequencyGraph;
        public Text[] VerticalAxisLabels;
        public Text DataText;

        public UILineRenderer StatokinesigramGraph;
        public UILineRenderer StatokinesigramElipseGraph;

        public RawImage FrequencyGraphImage;
        public RawImage StatokinesigramGraphImage;
        public RawImage StatokinesigramEllipseGraphImage;
        #region Private methods

        void Start()
        {
            // Plain assignment replaces any callback set before, so only this component receives
            // computed results.
            Analysis_Manager.Instance.computedResultCallback = new Analysis_Manager.ComputedResultCallback(ComputedResults);
            foreach (Camera camera in reportCameras)
            {
                // The cameras stay off outside an export, so their render textures are only
                // refreshed while a report is being made.
                camera.enabled = false;
            }
        }


        void ComputedResults(AnalysisResult result)
        {
            // A null result or a missing frequency texture returns before StartExportation, so no
            // StopExportation is owed.
            if(result?.frequencyGraphTexture == null)
            {
                Console.LogError("[Analysis] Can't display a null result", "", true);
                return;
            }
            Console.Log("[Analysis] Start exportation", "", Analysis_Manager.Verbose);

            Analysis_Manager.Instance.StartExportation();

            string path = StandaloneFileBrowser.SaveFilePanel("Save report as...", "", "Report_" + System.DateTime.Now.ToString("yyyy_MM_dd - HH_mm_ss") + ".pdf", new ExtensionFilter[] { new ExtensionFilter("PDF", "pdf") });
            // An empty path means the save dialog was cancelled.
            if (!string.IsNullOrEmpty(path))
            {
                // The shutdown flag is read now and handed to the coroutine, so the quit decision
                // follows the state at the moment saving began.
                StartCoroutine(ExportResult(result, path, Analysis_Manager.IsShutdownInProgress()));
            }
            else
            {
                // Cancelled: nothing to export, and a pending quit goes on.
                Analysis_Manager.Instance.StopExportation();
                if (Analysis_Manager.IsShutdownInProgress())
                {
                    Application.Quit();
                }
            }
        }

        IEnumerator ExportResult(AnalysisResult result, string pdfPath, bool wantsToQuit)
        {
            // The canvas is filled before the cameras are enabled, so the first frames they render
            // already show this result.
            FillCanvas(result);
            foreach (Camera camera in reportCameras)
            {
                camera.enabled = true;
            }

            // Three end-of-frame waits give the enabled cameras frames to render the filled canvas
            // into their target textures before these are read back.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // Each camera needs a targetTexture. The textures come out in the same order as
            // reportCameras, which sets the page order.
            Texture2D[] textureToSave =
                reportCameras                               // Start with every RT
                    .ToList()
                    .Select(x => RenderTextureToTexture2D(x.targetTexture))
                    .ToArray();

            // Create PDF with infos ands screenshots
            sharpPDF.pdfDocument document = new sharpPDF.pdfDocument("Report", "Solvira");
            // ToArray forces the lazy Select to run, so every page is added before createPDF
            // writes the file.
            var resultPage =
                textureToSave
                    .Select(x =>
                    {
                        sharpPDF.pdfPage page = document.addPage(2100, 2970);
                        Debug.Log("[Analysis] Page added !");
                        page.addImage(x.EncodeToJPG(), 0, 0, page.height, page.width);
                        return page;
                    })
                    .ToArray();

            document.createPDF(pdfPath);
            foreach (Texture2D texture in textureToSave)
            {
                // Textures made by RenderTextureToTexture2D are Unity objects the garbage
                // collector does not free, so they are destroyed once the PDF is written.
                Destroy(texture);
            }

            Debug.Log("[Analysis] Exported as " + pdfPath);
            foreach (Camera camera in reportCameras)
            {
                camera.enabled = false;
            }

            if (wantsToQuit)
            {
                // Waits in real time, unaffected by Time.timeScale, before quitting.
                yield return new WaitForSecondsRealtime(3.0f);
                Console.Log("[Analysis] Exportation done", "[Report] Exported as " + pdfPath + "\nReady to quit", Analysis_Manager.Verbose);
                Analysis_Manager.Instance.StopExportation();
                Application.Quit();
            }
            else
            {
                Console.Log("[Analysis] Exportation done", "[Report] Exported as " + pdfPath, Analysis_Manager.Verbose);
                Analysis_Manager.Instance.StopExportation();
            }
        }

        private void FillCanvas(AnalysisResult result)
        {

            RecordData.text = Application.productName + " - " + System.DateTime.Now.ToString("dd/MM/yyyy");

            float max = result.maximalMagnitude;
            FrequencyGraphImage.texture = result.frequencyGraphTexture.GeneratedTexture();
            for (int i = 0; i < VerticalAxisLabels.Length; i++)
            {
                var label = VerticalAxisLabels[i];
                // Labels step by an eighth of the maximum. With max 4, they read 0.00, 0.50, 1.00
                // and so on. At max 8 or more, they switch to whole numbers.
                float value = i * (max / 8);
                label.text = value.ToString(max >= 8 ? "F0" : "F2");
            }

            // Duration in seconds becomes ticks: 75.4 s gives 754,000,000 ticks, shown as
            // 00:01:15. Hours is the hour part of the span, so whole days are not shown.
            var timespan = new TimeSpan((long)System.Math.Round(result.duration * (double)TimeSpan.TicksPerSecond));
            // Each value takes one line, and the empty lines count too, so adding or removing a
            // line shifts every value below it.
            DataText.text =                                                                                              // Resultats
                string.Format("{0:D2}:{1:D2}:{2:D2}", timespan.Hours, timespan.Minutes, timespan.Seconds) + "\n" +      // Duree mesure
                "\n" +
                "\n" +
                result.confidenceEllipseRealArea.ToString("F2") + "\n" +
                result.amplitude.x.ToString("F2") + "\n" +
                result.amplitude.y.ToString("F2") + "\n" +
                "\n" +
                "\n" +
                result.averageRealCog.x.ToString("F2") + "\n" +
                result.averageRealCog.y.ToString("F2") + "\n" +
                result.linearSpeed.ToString("F2") + "\n" +
                (result.angularSpeed <= 0.0f ? "Invalid data" : result.angularSpeed.ToString("F2")) + "\n" +
                result.mainFrequency.ToString("F2") + "\n";

            StatokinesigramGraphImage.texture = result.statokinesigramGraphTexture.GeneratedTexture();
            StatokinesigramEllipseGraphImage.texture = result.confidenceEllipseGraphTexture.GeneratedTexture();
        }

        Texture2D RenderTextureToTexture2D(RenderTexture rTex)
        {
            // The texture is RGB24 with no mipmaps. ReadPixels copies from whichever RenderTexture
            // is active, so rTex is made active first, and Apply uploads the copied pixels.
            var texture = new Texture2D(rTex.width, rTex.height, TextureFormat.RGB24, false);
            RenderTexture.active = rTex;
            texture.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
            texture.Apply();
            return texture;
        }
        #endregion
    }
}
