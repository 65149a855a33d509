using LorreNix.PlatformPackage;
using UnityEngine;

namespace MCT.StateMachine
{
    /// <summary>
    /// Brings the platform to where the trial's translation starts: a backward translation starts
    /// from its own distance and moves back to 0, a forward one starts from 0.
    /// </summary>
    public class InitTranslation : State
    {
        public const float ProgressPart = 0.1f;
        /// <summary>
        /// Speed of the move to the start, in cm/s.
        /// </summary>
        public const float Speed = 2f;
        /// <summary>
        /// Time left for the platform to settle once the move should be over, in seconds.
        /// </summary>
        public const float SettlingTime = 0.5f;

        private float _timeRemaining;

        public InitTranslation(SharedData sharedData) : base(sharedData)
        {
        }

        /// <summary>
        /// Where a backward translation starts from, in cm: the translation's own distance.
        /// </summary>
        public static float ComputeInitTranslationGoal(SharedData sharedData)
        {
            return sharedData.GetCurrentTranslationInfo().GetTranslationCm(Variables.Instance.PatientHeight);
        }

        public override void Enter()
        {
            float goal = _sharedData.ConditionIsForward ? 0f : ComputeInitTranslationGoal(_sharedData);
            float current = MotionVRPlus.GetRealData().Surge.FromMetersToCentimeters();
            _timeRemaining = Mathf.Abs(goal - current) / Speed + SettlingTime;
            MotionVRPlus.SendRealSurgePositionAndSpeed(goal.FromCentimetersToMeters(), Speed.FromCentimetersToMeters());
            Debug.Log($"[InitTranslation] goal: {goal}cm");
        }

        public override State Process()
        {
            _timeRemaining -= Time.deltaTime;

            if (_timeRemaining <= 0)
            {
                return new PatientPositionning(_sharedData);
            }

            return this;
        }

        public override void Exit()
        {
            var condition = _sharedData.UIConditions[_sharedData.CurrentConditionIndex.Value];
            condition.ProgressBar.TweenTo(condition.ProgressBar.Progress + ProgressPart);
        }
    }
}
