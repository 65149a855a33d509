/*
 * State that waits until the patient holds a balanced, consistent stance for three unbroken
 * seconds before a trial starts. Each frame Process checks PatientIsInPosition: any break resets
 * the countdown and the circular indicator to zero, otherwise the countdown drains and fills the
 * indicator. When it reaches zero the indicator completes and fades, and the next state is
 * RandomDelay. Exit advances the condition's progress bar by ProgressPart and hides the symmetry
 * popup.
 */
using LorreNix.PlatformPackage;

namespace MCT.StateMachine
{
    public class PatientPositionning : State
    {
        private const float _holdPositionDuration = 3;
        public const float MinCoherentWeight = 10f;
        public const float ProgressPart = 0.2f;
        private float _holdPositionDurationRemaining = _holdPositionDuration;

        public PatientPositionning(SharedData sharedData) : base(sharedData)
        {
        }

        public override void Enter()
        {
            _sharedData.WeightSymmetryPopup.Show();
        }

        public override void Exit()
        {
            var condition = _sharedData.UIConditions[_sharedData.CurrentConditionIndex.Value];
            condition.ProgressBar.TweenTo(condition.ProgressBar.Progress + ProgressPart);
            _sharedData.WeightSymmetryPopup.Hide();
        }

        public override State Process()
        {
            if (!PatientIsInPosition())
            {
                _holdPositionDurationRemaining = _holdPositionDuration;
                _sharedData.CircularProgressIndicator.Progress = 0f;
                return this;
            }

            _holdPositionDurationRemaining -= UnityEngine.Time.deltaTime;

            if (_holdPositionDurationRemaining <= 0)
            {
                _sharedData.CircularProgressIndicator.Progress = 1f;
                _sharedData.CircularProgressIndicator.CompleteThenFade();
                return new RandomDelay(_sharedData);
            }

            // Fraction of the hold done; with 1.2 s left it is 1 − 1.2/3 = 0.6.
            _sharedData.CircularProgressIndicator.Progress =
                1f - _holdPositionDurationRemaining / (_holdPositionDuration);

            return this;
        }

        public static bool PatientIsInPosition()
        {
            // All three must hold: absolute symmetry within Variables.MaxSymmetryDifference,
            // StaticVR reporting consistent weight, and weight above MinCoherentWeight (10).
            return UnityEngine.Mathf.Abs(Variables.Instance.Symmetry) <= Variables.MaxSymmetryDifference && StaticVR.HasConsistentWeight() &&
                   StaticVR.GetWeight() > MinCoherentWeight;
        }
    }
}
