/*
 * Builds the MCT exercise under the canvas. Two live plates, left then right, each get a
 * centre-of-pressure marker and a trace drawer. Six conditions each have three trial statuses and
 * links to both drawers. Then come the start and interrupt buttons, a circular progress indicator
 * and three popups. All of these are handed to a StateMachineDriver through chained Set calls that
 * name each member as a string. A StatokinesigramManager is created as its own root object, and
 * the results are built last so that they can use the driver.
 */
using System.Collections.Generic;
using System.Linq;
using LorreNix.Parameters;
using MCT;
using MCT.StateMachine;
using MCT.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Indexed by condition number, so Condition0 is "Small backward" and Condition5 is "Large
        /// forward".
        /// </summary>
        static readonly string[] ConditionNames = { "Small backward", "Medium backward", "Large backward", "Small forward", "Medium forward", "Large forward" };

        /// <summary>
        /// The MCT: the live view of the feet, the six conditions with their trials, the popups, the
        /// results (table, charts, weight symmetries), the state machine's driver, and the managers of
        /// quitting, saving and the launcher exchange.
        /// </summary>
        static void BuildMct(Transform canvas)
        {
            GameObject mct = Ui.Node("MCT", canvas);

            // The feet on the plates, live: markers moved by the statokinesigram manager, traces drawn from them.
            GameObject plates = Ui.Node("Plates", mct.transform);
            // Left is added before right, and BuildCondition relies on that order when it names
            // index 0 "TraceLeft".
            var drawers = new List<LineRendererDrawer>();
            var markers = new Dictionary<string, PlateCOPPlacement>();
            foreach (string side in new[] { "Left", "Right" })
            {
                GameObject plate = Ui.Node(side + "Plate", plates.transform);
                // The marker's tag equals its name, "COPLeft" or "COPRight".
                markers[side] = CopMarker("COP" + side, plate.transform);
                var drawer = Ui.Node("Trace" + side, plate.transform, typeof(LineRenderer)).AddComponent<LineRendererDrawer>();
                drawer.Set("_area", (RectTransform)plate.transform).Set("_refPoint", markers[side]);
                drawers.Add(drawer);
            }
            var symmetry = BuildSymmetryIndicator(mct.transform);
            BuildWeightRepartition(mct.transform);

            Button start = Ui.Button("StartButton", mct.transform, "Start");
            Button interruption = Ui.Button("InterruptionButton", mct.transform, "Interrupt");
            // Hidden at first; only the start button is shown.
            interruption.gameObject.SetActive(false);

            GameObject conditions = Ui.Node("Conditions", mct.transform);
            // Every condition shares the same two live drawers.
            List<Condition> conditionList = Enumerable.Range(0, 6).Select(i => BuildCondition(conditions.transform, i, drawers)).ToList();

            var circular = Ui.Node("CircularProgress", mct.transform).AddComponent<CircularProgressIndicator>();
            circular.Set("_progressImage", Ui.Add<Image>("Progress", circular.transform)).Set("_doneIndicator", Ui.Add<Image>("Done", circular.transform));

            // Unlike the other two popups, this one stays active. Because it has a CanvasRenderer,
            // a zero alpha on it removes it and its subtree from the show command's output.
            GameObject weightPopup = Ui.Node("WeightSymmetryPopup", mct.transform, typeof(CanvasRenderer));
            Ui.Translated("Message", weightPopup.transform, "Stand still, your weight evenly on both feet", "Tenez-vous immobile, le poids réparti sur les deux pieds")
                .gameObject.AddComponent<CanvasRenderer>();
            var weightSymmetryPopup = weightPopup.AddComponent<WeightSymmetryPopup>();

            var interruptionPopup = Ui.Node("InterruptionPopup", mct.transform).AddComponent<InterruptionPopup>();
            Ui.Translated("Message", interruptionPopup.transform, "Trial interrupted", "Essai interrompu");
            interruptionPopup.Set("_quitButton", Ui.Button("QuitButton", interruptionPopup.transform, "Quit"))
                .Set("_redoButton", Ui.Button("RedoButton", interruptionPopup.transform, "Redo"));
            // Hidden until the driver, which receives it below, brings it up.
            interruptionPopup.gameObject.SetActive(false);

            ValidationPopup validationPopup = BuildValidationPopup(mct.transform);

            // The driver receives every piece above, and in particular the condition list in order
            // 0 to 5.
            var driver = Ui.Node("StateMachine", mct.transform).AddComponent<StateMachineDriver>();
            driver.Set("_startButton", start).Set("_interruptionButton", interruption).Set("_interruptionPopup", interruptionPopup)
                .Set("_validationPopup", validationPopup).Set("_weightSymmetryPopup", weightSymmetryPopup)
                .Set("_circularProgressIndicator", circular).Set("_conditions", conditionList).Set("_lineRendererDrawers", drawers);

            var statokinesigram = new GameObject("StatokinesigramManager").AddComponent<StatokinesigramManager>();
            // Gets the symmetry indicator from BuildMct, the only reference that ties it to the
            // MCT view.
            statokinesigram.Set("_symmetryIndicator", symmetry);

            BuildResults(mct.transform, driver);
        }

        static PlateCOPPlacement CopMarker(string tag, Transform parent)
        {
            RectTransform marker = Ui.Marker(tag, parent);
            // Gives the marker a tag equal to its name. Condition markers reuse the plate tags but
            // are deactivated straight after they are created.
            marker.gameObject.tag = tag;
            return marker.gameObject.AddComponent<PlateCOPPlacement>();
        }

        static SymmetryIndicator BuildSymmetryIndicator(Transform parent)
        {
            var indicator = Ui.Node("SymmetryIndicator", parent).AddComponent<SymmetryIndicator>();
            var center = (RectTransform)Ui.Node("Center", indicator.transform, typeof(Image)).transform;
            // Two bars under the centre image: the first flagged left, the second flagged right.
            var barMoves = new[] { true, false }.Select(left =>
                Ui.Node(left ? "BarMoveLeft" : "BarMoveRight", center, typeof(Image)).AddComponent<BarMove>().Set("_left", left)).ToList();
            indicator.Set("_leftText", Ui.Text("Left", indicator.transform, "")).Set("_rightText", Ui.Text("Right", indicator.transform, ""))
                .Set("_area", (RectTransform)Ui.Node("Area", indicator.transform, typeof(Image)).transform).Set("_centerIndicator", center)
                .Set("_barMoves", barMoves).Set("_inCenterColor", (Color)new Color32(31, 164, 222, 255)).Set("_baseCenterColor", (Color)new Color32(185, 185, 185, 255));
            return indicator;
        }

        static void BuildWeightRepartition(Transform parent)
        {
            var widget = Ui.Node("WeightRepartition", parent).AddComponent<WeightRepartitionWidget>();
            // Shared cursor and texts for a repartition widget; 0.5 starts the cursor at an even
            // split.
            RepartitionParts(widget);
            widget.Set("_normArea", (RectTransform)Ui.Node("Norm", widget.transform, typeof(Image)).transform);
            var arrow = Ui.Node("Arrow", widget.transform).AddComponent<ArrowIndicator>();
            var arrowImage = Ui.Add<Image>("Image", arrow.transform);
            // The same image is used both as the arrow's graphic and, through its rect, as the
            // arrow itself.
            arrow.Set("_graphic", arrowImage).Set("_arrow", arrowImage.rectTransform).Set("_container", (RectTransform)arrow.transform);
        }

        static void RepartitionParts(RepartitionWidget widget)
        {
            widget.Set("_movingElement", (RectTransform)Ui.Node("Cursor", widget.transform, typeof(Image)).transform)
                .Set("_leftRepartitionText", Ui.Text("Left", widget.transform, "")).Set("_rightRepartitionText", Ui.Text("Right", widget.transform, ""))
                .Set("_repartition", 0.5f);
        }

        /// <summary>A condition: its progress bar, its three trials' statuses, its centres of pressure and its traces.</summary>
        static Condition BuildCondition(Transform parent, int index, List<LineRendererDrawer> drawers)
        {
            var condition = Ui.Node("Condition" + index, parent).AddComponent<Condition>();
            Ui.Text("Name", condition.transform, ConditionNames[index]);
            var progress = Ui.Node("ProgressBar", condition.transform, typeof(Image)).AddComponent<ProgressBar>();
            // Three trials, Trial0 to Trial2. Each has Waiting, Loading (with a spinner) and Done
            // children, plus a background whose colour reflects the state.
            var statuses = Enumerable.Range(0, 3).Select(trial =>
            {
                var status = Ui.Node("Trial" + trial, condition.transform).AddComponent<StatusChanger>();
                RectTransform loading = (RectTransform)Ui.Translated("Loading", status.transform, "Running", "En cours").transform;
                Ui.Node("Spinner", loading, typeof(Image));
                return status.Set("_background", Ui.Add<Image>("Background", status.transform))
                    .Set("_waiting", Ui.Translated("Waiting", status.transform, "Waiting", "En attente").transform)
                    .Set("_loading", loading).Set("_done", Ui.Translated("Done", status.transform, "Done", "Terminé").transform)
                    .Set("_waitingColor", (Color)new Color32(185, 185, 185, 255)).Set("_loadingColor", (Color)new Color32(245, 140, 40, 255))
                    .Set("_doneColor", (Color)new Color32(31, 164, 222, 255));
            }).ToList();
            GameObject feet = Ui.Node("Feet", condition.transform);
            // Takes the index of each drawer as its side: 0 gives TraceLeft and 1 gives
            // TraceRight. links[0] and links[1] therefore need exactly two drawers.
            var links = drawers.Select((drawer, side) =>
                Ui.Node(side == 0 ? "TraceLeft" : "TraceRight", feet.transform, typeof(UILineRenderer)).AddComponent<UILineRendererDrawerLink>()
                    .Set("_lineRendererDrawer", drawer)).ToList();
            PlateCOPPlacement left = CopMarker("COPLeft", feet.transform), right = CopMarker("COPRight", feet.transform);
            // These per-condition markers start hidden, so only the live plate markers show at
            // first.
            left.gameObject.SetActive(false);
            right.gameObject.SetActive(false);
            return condition.Set("_progressBar", progress).Set("_statusChangers", statuses).Set("_COPLeft", left.gameObject).Set("_COPRight", right.gameObject)
                .Set("_UILineRendererDrawerLinkLeft", links[0]).Set("_UILineRendererDrawerLinkRight", links[1]);
        }

        static ValidationPopup BuildValidationPopup(Transform parent)
        {
            var popup = Ui.Node("ValidationPopup", parent).AddComponent<ValidationPopup>();
            GameObject infos = Ui.Node("TranslationInfos", popup.transform);
            popup.Set("_popupTitleText", Ui.Text("Title", popup.transform, ""))
                .Set("_translationAmplitudeIcon", Ui.Add<Image>("AmplitudeIcon", infos.transform)).Set("_translationAmplitudeText", Ui.Text("Amplitude", infos.transform, ""))
                .Set("_translationDirectionIcon", Ui.Add<Image>("DirectionIcon", infos.transform)).Set("_translationDirectionText", Ui.Text("Direction", infos.transform, ""))
                .Set("_translationInfos", infos)
                .Set("_endMessage", Ui.Translated("EndMessage", popup.transform, "The assessment is over", "L'évaluation est terminée").gameObject)
                .Set("_quitButton", Ui.Button("QuitButton", popup.transform, "Quit")).Set("_redoButton", Ui.Button("RedoButton", popup.transform, "Redo"))
                .Set("_validateButton", Ui.Button("ValidateButton", popup.transform, "Validate"));
            // The five translation icons all get the same blank sprite.
            foreach (string icon in new[] { "_smallTranslationIcon", "_mediumTranslationIcon", "_largeTranslationIcon", "_forwardTranslationIcon", "_backwardTranslationIcon" })
                popup.Set(icon, Ui.BlankSprite());
            // These strings are translation keys, not displayed text.
            popup.Set("_smallTranslationTerm", "MCT/Small").Set("_mediumTranslationTerm", "MCT/Medium").Set("_largeTranslationTerm", "MCT/Large")
                .Set("_forwardTranslationTerm", "MCT/Forward").Set("_backwardTranslationTerm", "MCT/Backward")
                .Set("_nextTrialTranslationTerm", "MCT/NextTrial").Set("_assessmentEndTranslationTerm", "MCT/AssessmentEnd");
            // Hidden until the driver brings it up.
            popup.gameObject.SetActive(false);
            return popup;
        }
    }
}
