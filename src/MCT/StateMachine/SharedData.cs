using System.Collections.Generic;
using MCT.UI;
using UnityEngine.UI;

namespace MCT.StateMachine
{
    /// <summary>
    /// What the states of the exercise share: the scene's elements and the current trial.
    /// </summary>
    public class SharedData
    {
        /// <summary>
        /// The translation of each condition, in the order of the protocol: small, medium and large
        /// backward translations, then small, medium and large forward ones.
        /// </summary>
        private static readonly TranslationInfo[] _conditionTranslations =
        {
            new TranslationInfo(TranslationInfo.Amplitudes.Small, TranslationInfo.Directions.Backward),
            new TranslationInfo(TranslationInfo.Amplitudes.Medium, TranslationInfo.Directions.Backward),
            new TranslationInfo(TranslationInfo.Amplitudes.Large, TranslationInfo.Directions.Backward),
            new TranslationInfo(TranslationInfo.Amplitudes.Small, TranslationInfo.Directions.Forward),
            new TranslationInfo(TranslationInfo.Amplitudes.Medium, TranslationInfo.Directions.Forward),
            new TranslationInfo(TranslationInfo.Amplitudes.Large, TranslationInfo.Directions.Forward),
        };

        public SharedData(Button startButton, Button interruptionButton, InterruptionPopup interruptionPopup,
            ValidationPopup validationPopup, WeightSymmetryPopup weightSymmetryPopup,
            CircularProgressIndicator circularProgressIndicator, IList<Condition> uiConditions,
            List<LineRendererDrawer> lineRendererDrawers)
        {
            StartButton = startButton;
            InterruptionButton = interruptionButton;
            InterruptionPopup = interruptionPopup;
            ValidationPopup = validationPopup;
            WeightSymmetryPopup = weightSymmetryPopup;
            CircularProgressIndicator = circularProgressIndicator;
            UIConditions = uiConditions;
            LineRendererDrawers = lineRendererDrawers;
        }

        public Button StartButton { get; }
        public Button InterruptionButton { get; }
        public InterruptionPopup InterruptionPopup { get; }
        public ValidationPopup ValidationPopup { get; }
        public WeightSymmetryPopup WeightSymmetryPopup { get; }
        public CircularProgressIndicator CircularProgressIndicator { get; }
        public IList<Condition> UIConditions { get; }
        public List<LineRendererDrawer> LineRendererDrawers { get; }

        /// <summary>
        /// Null until the first trial is chosen.
        /// </summary>
        public int? CurrentConditionIndex { get; set; }
        public int? CurrentTrialIndex { get; set; }

        /// <summary>
        /// Set when the current trial is to be done again instead of going on to the next one.
        /// </summary>
        public bool RedoTrial { get; set; }

        /// <summary>
        /// Duration of the current translation, in seconds.
        /// </summary>
        public float TranslationTime { get; set; }

        public bool ConditionIsForward => GetCurrentTranslationInfo().Direction == TranslationInfo.Directions.Forward;

        public TranslationInfo GetCurrentTranslationInfo() => _conditionTranslations[CurrentConditionIndex ?? 0];

        /// <summary>
        /// The translation of the trial after the current one, null after the last trial.
        /// </summary>
        public TranslationInfo GetNextTranslationInfo()
        {
            if (CurrentConditionIndex == null)
                return _conditionTranslations[0];

            int nextCondition = CurrentTrialIndex < Variables.TrialNumber - 1 ? CurrentConditionIndex.Value : CurrentConditionIndex.Value + 1;
            return nextCondition < Variables.ConditionNumber ? _conditionTranslations[nextCondition] : null;
        }
    }
}
