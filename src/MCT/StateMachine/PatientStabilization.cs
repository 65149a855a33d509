/*
 * Last phase of a trial, run after the translation: it waits out the rest of a two-second window,
 * animates the progress bar, then picks the next state. Exit stops the statokinesigram recording
 * and, unless the trial was interrupted, computes per-foot reaction time, end-phase time and
 * top/bottom velocities plus mean weight symmetry from the recorded samples, stores them in
 * Variables and pushes the condition's averaged result to ResultsSetter. Records are cleared only
 * after that, so the computation must stay before ClearRecords. Process chooses End after the last
 * trial of the last condition, Validation when autovalidation is off, and ConditionChoice
 * otherwise.
 */
using System.Linq;
using MCT.UI;
using UnityEngine;

namespace MCT.StateMachine
{
    public class PatientStabilization : State
    {
        private bool _interrupted;
        private float _timeRemaining;

        private float _timeTotal;
        public const float ProgressPart = 0.15f;
        private float _initProgress;

        public PatientStabilization(SharedData data) : base(data)
        {
        }

        public override void Enter()
        {
            // The window counts from the start of the translation, so the time already spent
            // translating is subtracted, and one frame is added for the first Process decrement;
            // TranslationTime 1.2 s gives 0.8 s plus one frame.
            _timeTotal = 2 - _sharedData.TranslationTime + Time.deltaTime;
            _timeRemaining = _timeTotal;
            // Bar targets in this state are offsets from this value, ending at _initProgress +
            // 0.15.
            _initProgress = _sharedData.UIConditions[_sharedData.CurrentConditionIndex.Value].ProgressBar.Progress;
            _sharedData.InterruptionButton.onClick.AddListener(OnInterruptionClicked);
        }

        public override void Exit()
        {
            var condition = _sharedData.UIConditions[_sharedData.CurrentConditionIndex.Value];
            condition.ProgressBar.TweenTo(_initProgress + ProgressPart, true);
            // An interrupted trial is neither done nor counted: it is redone.
            if (!_interrupted)
            {
                condition.StatusChangers[_sharedData.CurrentTrialIndex.Value].Status = StatusChanger.StatusTypes.Done;
            }
            condition.COPLeft.gameObject.SetActive(false);
            condition.COPRight.gameObject.SetActive(false);
            
            // Stopped before the records are read so the sample set stays fixed while results are
            // computed.
            StatokinesigramManager.Instance.StopRecording();
            if (!_interrupted)
            {
                var result = ComputeResults(_sharedData.ConditionIsForward);
                Debug.Log(result);
                Variables.Instance.SetResult(_sharedData.CurrentConditionIndex.Value,
                    _sharedData.CurrentTrialIndex.Value, result);
                ResultsSetter.Instance.SetResult(_sharedData.CurrentConditionIndex.Value,
                    Variables.Instance.GetConditionAveragedResult(_sharedData.CurrentConditionIndex.Value));
            }
            StatokinesigramManager.Instance.ClearRecords();

            _sharedData.InterruptionButton.onClick.RemoveListener(OnInterruptionClicked);
            _sharedData.InterruptionButton.gameObject.SetActive(false);
            condition.UILineRendererDrawerLinkLeft.UnbindToLineRenderer();
            condition.UILineRendererDrawerLinkRight.UnbindToLineRenderer();
            _sharedData.LineRendererDrawers.ForEach(lrd => lrd.Recording = false);
        }

        /// <summary>
        /// Projects each record to left and right centre-of-pressure series, computes one
        /// OneFootResult per side, averages WeightSymmetry over all records, then lets Result
        /// derive velocities from the foot results. Average throws if no records were captured.
        /// </summary>
        private static Result ComputeResults(bool reversed)
        {
            // These Select queries are lazy: they read the live record list each time Computer
            // enumerates them, which happens before Exit clears it.
            var copLeftRecords = StatokinesigramManager.Instance.StatokinesigramRecords.Select(
                patientMoveRecord => patientMoveRecord.ToCOPLeftRecord()
            );
            var copRightRecords = StatokinesigramManager.Instance.StatokinesigramRecords.Select(
                patientMoveRecord => patientMoveRecord.ToCOPRightRecord()
            );
            var result = new Result
            {
                FootResults = new SideValues<OneFootResult>
                {
                    Left = ComputeResultFromRecords(copLeftRecords, reversed),
                    Right = ComputeResultFromRecords(copRightRecords, reversed)
                }
            };
            result.WeightSymmetry = StatokinesigramManager.Instance.StatokinesigramRecords.Select(
                patientMoveRecord => patientMoveRecord.WeightSymmetry
            ).Average();
            result.EstimateVelocitiesFromFootResults();
            return result;
        }

        private static OneFootResult ComputeResultFromRecords(
            System.Collections.Generic.IEnumerable<Record<Vector2>> records,
            bool reversed
        )
        {
            // A missing (null) reaction time becomes 0 s and is still passed to the end-phase and
            // velocity computations.
            var reactionTime = Computer.ComputeReactionTime(records, reversed) ?? 0f;
            var endPhaseTime = Computer.ComputeEndPhaseTime(records, reactionTime, reversed);
            var (velTop, velBottom) = Computer.ComputeVelocitiesTopBottom(records, reactionTime, endPhaseTime);

            // Recording starts 0.5 s before the translation (matching Pretesting.Duration), so
            // times are shifted to start at the instruction: a reaction at 0.8 s gives 0.3 s, one
            // at 0.3 s clamps to 0, while the end-phase time is not clamped.
            const float recordsTestingTime = 0.5f;
            var reactionTimeFromConsigne = Mathf.Max(0, reactionTime - recordsTestingTime);
            var endPhaseTimeFromConsigne = endPhaseTime - recordsTestingTime;
            return new OneFootResult
            {
                ReactionTime = reactionTimeFromConsigne,
                EndPhaseTime = endPhaseTimeFromConsigne,
                VelocityTop = velTop,
                VelocityBottom = velBottom,
            };
        }

        public override State Process()
        {
            _timeRemaining -= Time.deltaTime;

            // Going to Interrupting makes Exit skip result computation, as _interrupted stays
            // true.
            if (_interrupted)
            {
                return new Interrupting(_sharedData);
            }

            if (StabilizationTimeIsOver())
            {
                if (WasLastConditionAndTrial())
                {
                    return new End(_sharedData);
                }

                if (!Variables.Instance.Autovalidation)
                {
                    return new Validation(_sharedData);
                }

                return new ConditionChoice(_sharedData);
            }
            else
            {
                // With _timeTotal 0.8 s and 0.2 s left, progress is 0.75, so the bar targets
                // _initProgress + 0.1125.
                var progress = 1f - _timeRemaining / _timeTotal;
                _sharedData.UIConditions[_sharedData.CurrentConditionIndex.Value].ProgressBar
                    .TweenTo(_initProgress + progress * ProgressPart, true);
            }

            return this;
        }

        private bool WasLastConditionAndTrial()
        {
            // Both indices are nullable; a null index compared with an int gives false, so it
            // never counts as the last trial.
            return _sharedData.CurrentConditionIndex == Variables.ConditionNumber - 1 && _sharedData.CurrentTrialIndex == Variables.TrialNumber - 1;
        }

        bool StabilizationTimeIsOver()
        {
            return _timeRemaining <= 0;
        }

        private void OnInterruptionClicked()
        {
            _interrupted = true;
        }
    }
}
