/*
 * Moves the shared trial counters on, running every trial of a condition before the next
 * condition, then resets that condition's display and at once hands over to the move to the start.
 */
namespace MCT.StateMachine
{
    /// <summary>
    /// Chooses the trial to run: the next one, or the same again when it is to be redone, and
    /// prepares its display.
    /// </summary>
    public class ConditionChoice : State
    {
        public ConditionChoice(SharedData sharedData) : base(sharedData)
        {
        }

        public override void Enter()
        {
            // A redo keeps both indices and only clears the flag, so the same trial runs again.
            if (_sharedData.RedoTrial)
            {
                _sharedData.RedoTrial = false;
            }
            else if (_sharedData.CurrentConditionIndex == null)
            {
                _sharedData.CurrentConditionIndex = 0;
                _sharedData.CurrentTrialIndex = 0;
            }
            else if (_sharedData.CurrentTrialIndex < Variables.TrialNumber - 1)
            {
                _sharedData.CurrentTrialIndex++;
            }
            else
            {
                _sharedData.CurrentConditionIndex++;
                _sharedData.CurrentTrialIndex = 0;
            }

            var condition = _sharedData.UIConditions[_sharedData.CurrentConditionIndex.Value];
            condition.StatusChangers[_sharedData.CurrentTrialIndex.Value].Status = UI.StatusChanger.StatusTypes.Loading;
            condition.ProgressBar.Clear();
            condition.COPLeft.SetActive(true);
            condition.COPRight.SetActive(true);
            _sharedData.LineRendererDrawers.ForEach(lineRendererDrawer => lineRendererDrawer.Clear());
        }

        /// <summary>
        /// This always returns a new InitTranslation, so the driver leaves this state after a
        /// single Process call.
        /// </summary>
        public override State Process()
        {
            return new InitTranslation(_sharedData);
        }

        public override void Exit()
        {
        }
    }
}
