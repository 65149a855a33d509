/*
 * Builds the platform package's side panel. Device blocks for force plates, MotionVR, MotionVR+
 * and analysis go in a main panel, and their settings go in a sub-panel. A UIManager on the panel
 * receives every block and the open/close button, and a PopupsManager receives the connection,
 * tare, emergency and positioning popups. Each device state atom is filled by StateAtom, which
 * gives it one translated child per connection state and a retry button. The frame-rate counter
 * sits directly on the canvas, outside the panel.
 */
using System.Linq;
using LorreNix.FPSCounter;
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
        /// The platform package's panel: the device blocks (states, feedback, settings), the analysis
        /// block, the sub-panel, the slide button, the popups and the frame-rate counter.
        /// </summary>
        static void BuildPlatformPanel(Transform canvas)
        {
            GameObject panel = Ui.Node("Panel", canvas);
            GameObject main = Ui.Node("MainPanel", panel.transform);
            GameObject sub = Ui.Node("SubPanel", panel.transform);

            GameObject staticVR = Ui.Node("StaticVRBlock", main.transform);
            // StateAtom takes the atom type as a parameter, so the same four state children serve
            // all three devices.
            StateAtom(staticVR.transform, "StaticVRState", typeof(Atom_StaticVRState));
            var feedback = Ui.Node("StaticVRFeedback", staticVR.transform, typeof(Image)).AddComponent<Atom_StaticVRFeedback>();
            // The feedback's background is the Image created together with its node.
            feedback.Background = feedback.GetComponent<Image>();
            feedback.WeightText = Ui.Text("Weight", feedback.transform, "");
            feedback.cursorGlobal = Ui.Marker("CursorGlobal", feedback.transform);
            feedback.cursorLeft = Ui.Marker("CursorLeft", feedback.transform);
            feedback.cursorRight = Ui.Marker("CursorRight", feedback.transform);
            feedback.TareButton = Ui.Button("TareButton", feedback.transform, "Tare");

            GameObject motionVR = Ui.Node("MotionVRBlock", main.transform);
            StateAtom(motionVR.transform, "MotionVRState", typeof(Atom_MotionVRState));
            GameObject motionVRPlus = Ui.Node("MotionVRPlusBlock", main.transform);
            StateAtom(motionVRPlus.transform, "MotionVRPlusState", typeof(Atom_MotionVRPlusState));

            GameObject analysis = Ui.Node("AnalysisBlock", main.transform);
            var atomAnalysis = analysis.AddComponent<Atom_Analysis>();
            atomAnalysis.StartButton = Ui.Button("StartRecording", analysis.transform, "Start");
            atomAnalysis.StopButton = Ui.Button("StopRecording", analysis.transform, "Stop");
            atomAnalysis.RecordingFeedback = Ui.Translated("Recording", analysis.transform, "Recording...", "Enregistrement...").gameObject;

            GameObject staticVRSettings = Ui.Node("SubPanel_StaticVRBlock", sub.transform);
            var sensitivity = staticVRSettings.AddComponent<Atom_StaticVRSettings>();
            sensitivity.SensitivityText = Ui.Text("SensitivityText", staticVRSettings.transform, "");
            // Sensitivity ranges from 10 to 300.
            sensitivity.Sensitivity = Ui.Slider("Sensitivity", staticVRSettings.transform, 10, 300, true);

            GameObject motionVRSettings = Ui.Node("SubPanel_MotionVRBlock", sub.transform);
            BuildMotionVRSettings(motionVRSettings.transform);
            GameObject analysisSettings = Ui.Node("SubPanel_AnalysisBlock", sub.transform);
            Ui.Translated("Report", analysisSettings.transform, "The report is saved when the recording stops", "Le rapport est enregistré à la fin de l'enregistrement");

            var manager = panel.AddComponent<UIManager>();
            manager.MainPanel = main;
            manager.SubPanel = sub;
            manager.StaticVRBlock = staticVR;
            manager.MotionVRBlock = motionVR;
            manager.MotionVRPlusBlock = motionVRPlus;
            manager.AnalysisBlock = analysis;
            manager.SubPanel_StaticVRBlock = staticVRSettings;
            manager.SubPanel_MotionVRBlock = motionVRSettings;
            manager.SubPanel_AnalysisBlock = analysisSettings;
            // Created without a label; an arrow image is added as its child just below.
            manager.OpenCloseButton = Ui.Button("OpenCloseButton", panel.transform, "");
            manager.ButtonArrowImage = (RectTransform)Ui.Node("Arrow", manager.OpenCloseButton.transform, typeof(Image)).transform;
            // The panel starts open.
            manager.isOpened = true;

            BuildPopups(panel);

            var fps = Ui.Node("FPSCounter", canvas).AddComponent<FPSCounterPanel>();
            fps.TextValue = Ui.Text("Value", fps.transform, "");
        }

        /// <summary>A device state atom: one child per state, and the retry button.</summary>
        static void StateAtom(Transform block, string name, System.Type atomType)
        {
            GameObject atom = Ui.Node(name, block, atomType);
            // Set is given member names such as "Connected" and "RetryButton", so every atom type
            // passed in must have members by those names.
            Component component = atom.GetComponent(atomType);
            component.Set("Connected", Ui.Translated("Connected", atom.transform, "Connected", "Connecté").gameObject);
            component.Set("Searching", Ui.Translated("Searching", atom.transform, "Searching...", "Recherche...").gameObject);
            component.Set("Initialization", Ui.Translated("Initialization", atom.transform, "Initialization...", "Initialisation...").gameObject);
            component.Set("Disconnected", Ui.Translated("Disconnected", atom.transform, "Disconnected", "Déconnecté").gameObject);
            component.Set("RetryButton", Ui.Button("RetryButton", atom.transform, "Retry"));
        }

        static void BuildMotionVRSettings(Transform block)
        {
            var settings = block.gameObject.AddComponent<Atom_MotionVRSettings>();
            settings.Cursor = Ui.Marker("SentModifiers", block);
            settings.AllFactorsFeedback = Ui.Add<UILineRenderer>("FactorsOutline", block);
            settings.ManualControlToggle = Ui.Toggle("ManualControl", block, "Manual control");
            settings.FlexibleModeToggle = Ui.Toggle("FlexibleMode", block, "Flexible mode");
            foreach (string direction in new[] { "Rear", "Front", "Left", "Right", "Bottom", "Top" })
            {
                // Builds six pairs named after each direction, such as "RearText" and
                // "RearSlider", each slider ranging from 0 to 1.
                settings.Set(direction + "Text", Ui.Text(direction + "Text", block, ""));
                settings.Set(direction + "Slider", Ui.Slider(direction + "Slider", block, 0, 1));
            }
            // The smoothness controls sit under their own node, separate from the direction
            // sliders.
            settings.FlexibleModeSettings = Ui.Node("FlexibleModeSettings", block);
            settings.FlexibleModeSmoothnessText = Ui.Text("SmoothnessText", settings.FlexibleModeSettings.transform, "");
            settings.FlexibleModeSmoothnessSlider = Ui.Slider("Smoothness", settings.FlexibleModeSettings.transform, 0, 1);

            var amplitude = block.gameObject.AddComponent<Atom_MotionVRGlobalAmplitude>();
            amplitude.AmplitudeText = Ui.Text("AmplitudeText", block, "");
            amplitude.Amplitude = Ui.Slider("Amplitude", block, 0, 1);
            // Depends on the slider from Ui.Slider having a child at "Handle Slide Area/Handle".
            Ui.Node("HandleLightMode", amplitude.Amplitude.transform.Find("Handle Slide Area/Handle"));
            // Five presets: i*25 gives Preset0, Preset25, Preset50, Preset75 and Preset100,
            // labelled "0%" to "100%".
            amplitude.Presets = Enumerable.Range(0, 5).Select(i => Ui.Button("Preset" + i * 25, block, i * 25 + "%")).ToArray();
        }

        static void BuildPopups(GameObject panel)
        {
            var popups = panel.AddComponent<PopupsManager>();
            // Built inline rather than through Popup, because it also needs a weight label and a
            // tare button bound to popups.Tare.
            GameObject tare = Ui.Node("TareIssue", panel.transform);
            Ui.Translated("Message", tare.transform, "The weight is not plausible: tare the plates with nobody on them", "Le poids n'est pas plausible : tarer les plateformes à vide");
            popups.WeightLabel = Ui.Text("WeightLabel", tare.transform, "");
            Ui.Button("TareButton", tare.transform, "Tare", popups.Tare);
            popups.TareIssue = tare;
            popups.ConnectionIssueStaticVR = Popup(panel, "ConnectionIssueStaticVR", "Force plates not found", "Plateformes de force introuvables");
            popups.ConnectionIssueMotionVR = Popup(panel, "ConnectionIssueMotionVR", "MotionVR not found", "MotionVR introuvable");
            popups.ConnectionIssueMotionVRPlus = Popup(panel, "ConnectionIssueMotionVRPlus", "MotionVR+ not found", "MotionVR+ introuvable");
            popups.EmergencyStop = Popup(panel, "EmergencyStop", "Emergency stop", "Arrêt d'urgence");
            // Only the emergency-stop popup gets buttons, Up and Down, bound to the manager's
            // emergency movements.
            Ui.Button("Up", popups.EmergencyStop.transform, "Up", popups.EmergencyMovement_Up);
            Ui.Button("Down", popups.EmergencyStop.transform, "Down", popups.EmergencyMovement_Down);
            popups.MovetoRestPosition = Popup(panel, "MovetoRestPosition", "The platform moves to its rest position", "La plateforme va en position de repos");
            popups.MovetoParkPosition = Popup(panel, "MovetoParkPosition", "The platform moves to its park position", "La plateforme va en position de parking");
        }

        /// <summary>
        /// A named node under the panel with one translated message. It is left active, and the
        /// caller wires it to the manager.
        /// </summary>
        static GameObject Popup(GameObject panel, string name, string english, string french)
        {
            GameObject popup = Ui.Node(name, panel.transform);
            Ui.Translated("Message", popup.transform, english, french);
            return popup;
        }
    }
}
