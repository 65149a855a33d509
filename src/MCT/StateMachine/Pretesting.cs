/*
 * Half-second phase just before the platform moves. Enter clears and restarts the statokinesigram
 * recording, binds the condition's line drawers and turns their recording on, and hooks the
 * interruption button. Process goes to Interrupting after a click, otherwise to Translation once
 * the time runs out. Exit advances the progress bar by both its own ProgressPart and
 * RandomDelay's, since RandomDelay's Exit leaves the bar unchanged.
 */
using MCT.UI;
using UnityEngine;

namespace MCT.StateMachine
{
    public class Pretesting : State
    {
        private bool _interrupted;
        private float _timeRemaining;

        public const float ProgressPart = 0.15f;
        public const float Duration = 0.5f;

        public Pretesting(SharedData data) : base(data)
        {
        }

        public override void Enter()
        {
            StatokinesigramManager.Instance.ClearRecords();
            StatokinesigramManager.Instance.StartRecording();

            // One frame is added so the full 0.5 s still remains after the first Process
            // decrement.
            _timeRemaining = Duration + Time.deltaTime;
            _sharedData.InterruptionButton.onClick.AddListener(OnInterruptionClicked);

            var condition = _sharedData.UIConditions[_sharedData.CurrentConditionIndex.Value];
            condition.UILineRendererDrawerLinkLeft.BindToLineRenderer();
            condition.UILineRendererDrawerLinkRight.BindToLineRenderer();
            _sharedData.LineRendererDrawers.ForEach(lrd => lrd.Recording = true);
        }

        public override void Exit()
        {
            var condition = _sharedData.UIConditions[_sharedData.CurrentConditionIndex.Value];
            condition.ProgressBar.TweenTo(condition.ProgressBar.Progress + RandomDelay.ProgressPart + ProgressPart);
            _sharedData.InterruptionButton.onClick.RemoveListener(OnInterruptionClicked);
        }

        public override State Process()
        {
            if (_interrupted)
            {
                return new Interrupting(_sharedData);
            }

            _timeRemaining -= Time.deltaTime;

            if (_timeRemaining < 0)
            {
                return new Translation(_sharedData);
            }

            return this;
        }

        private void OnInterruptionClicked()
        {
            _interrupted = true;
        }
    }
}
