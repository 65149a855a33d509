/*
 * Drives the platform's surge move for one trial. Enter computes the target position, duration and
 * speed from the current translation info and patient height, stores the duration in
 * SharedData.TranslationTime for PatientStabilization to read, and sends position and speed to
 * MotionVRPlus converted from centimetres to metres. Process animates the progress bar over the
 * duration and moves to PatientStabilization when it elapses, or to Interrupting after a click.
 * Exit sets the bar to _initProgress plus this state's ProgressPart.
 */
using MCT.UI;
using UnityEngine;
using LorreNix.PlatformPackage;

namespace MCT.StateMachine
{
    public class Translation : State
    {
        private bool _interrupted;
        private float _translationTimeRemaining;
        public const float ProgressPart = 0.2f;
        private float _initProgress;

        public Translation(SharedData data) : base(data)
        {
        }

        public override void Enter()
        {
            var (surge, translationTime, vel) = ComputeSurgeTimeSpeed(_sharedData);
            _translationTimeRemaining = translationTime;
            // Replaces the raw time set inside ComputeSurgeTimeSpeed with the frame-padded one,
            // which Process and PatientStabilization then both use.
            _sharedData.TranslationTime = translationTime;
            MotionVRPlus.SendRealSurgePositionAndSpeed(surge.FromCentimetersToMeters(), vel.FromCentimetersToMeters());
            Debug.Log($"[Translation] surge: {surge}cm/s");

            _initProgress = _sharedData.UIConditions[_sharedData.CurrentConditionIndex.Value].ProgressBar.Progress;
            _sharedData.InterruptionButton.onClick.AddListener(OnInterruptionClicked);
        }

        public override void Exit()
        {
            _sharedData.UIConditions[_sharedData.CurrentConditionIndex.Value].ProgressBar
                .TweenTo(_initProgress + ProgressPart, true);
            _sharedData.InterruptionButton.onClick.RemoveListener(OnInterruptionClicked);
        }

        public override State Process()
        {
            if (_interrupted)
            {
                return new Interrupting(_sharedData);
            }

            _translationTimeRemaining -= Time.deltaTime;

            if (TranslationIsOver())
            {
                return new PatientStabilization(_sharedData);
            }
            else
            {
                // With a 2 s duration and 0.5 s left, progress is 0.75, i.e. _initProgress + 0.15.
                var progress = 1 - _translationTimeRemaining / _sharedData.TranslationTime;
                _sharedData.UIConditions[_sharedData.CurrentConditionIndex.Value].ProgressBar
                    .TweenTo(_initProgress + progress * ProgressPart, true);
            }

            return this;
        }

        public static (float surge, float time, float vel) ComputeSurgeTimeSpeed(SharedData sharedData)
        {
            var translationInfo = sharedData.GetCurrentTranslationInfo();
            var translationCm =
                translationInfo.GetTranslationCm(Variables.Instance.PatientHeight);
            Debug.Log($"translationCm: {translationCm}");
            sharedData.TranslationTime = translationInfo.GetTranslationTime();

            // One frame is added to the duration, and the speed uses it: 20 cm over 1 s with a
            // 0.02 s frame gives 20 / 1.02 ≈ 19.6 cm/s.
            float translationTime =
                sharedData.TranslationTime + Time.deltaTime;
            var vel = translationCm / translationTime;
            var surge = translationCm;

            // For a backward condition the target is measured from the initial translation goal:
            // 30 − 20 = 10 cm, while speed keeps its positive value.
            if (!sharedData.ConditionIsForward)
            {
                var initSurge = InitTranslation.ComputeInitTranslationGoal(sharedData);
                surge = initSurge - surge;
                Debug.Log($"initSurge: {initSurge}cm\n" + $"surge: {surge}cm");
            }

            return (surge, translationTime, vel);
        }

        private bool TranslationIsOver()
        {
            return _translationTimeRemaining <= 0;
        }

        private void OnInterruptionClicked()
        {
            _interrupted = true;
        }
    }
}
