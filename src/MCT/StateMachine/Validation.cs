/*
 * Post-trial state used when autovalidation is off. Enter hooks the quit, redo and validate
 * buttons, fills the popup with the next translation info and next trial number, shows it and
 * unbinds the condition's line drawers. Process returns ConditionChoice on validate, or on redo
 * after setting RedoTrial; validate wins if both flags are set in the same frame. Quit goes
 * straight to QuitManager. Exit unhooks the listeners and hides the popup.
 */
using MCT.UI;
using UnityEngine.Events;
using LorreNix.PlatformPackage;


namespace MCT.StateMachine
{
    public class Validation : State
    {
        private bool _redo;
        private bool _validate;

        public Validation(SharedData sharedData) : base(sharedData)
        {
        }

        public override void Enter()
        {
            _sharedData.ValidationPopup.QuitButtonOnClick.AddListener(OnQuitClicked);
            _sharedData.ValidationPopup.RedoButtonOnClick.AddListener(OnRedoClicked);
            _sharedData.ValidationPopup.ValidateButtonOnClick.AddListener(OnValidateClicked);
            // The next trial number wraps after the last trial: with TrialNumber 3, index 2 gives
            // 0; a null index stays null.
            _sharedData.ValidationPopup.SetNextTranslationInfo
            (
                _sharedData.GetNextTranslationInfo(),
                _sharedData.CurrentTrialIndex == null ? null : (_sharedData.CurrentTrialIndex + 1) % Variables.TrialNumber
            );
            _sharedData.ValidationPopup.Show();
            var condition = _sharedData.UIConditions[_sharedData.CurrentConditionIndex.Value];
            condition.UILineRendererDrawerLinkLeft.UnbindToLineRenderer();
            condition.UILineRendererDrawerLinkRight.UnbindToLineRenderer();
        }

        public override State Process()
        {
            if (_validate)
            {
                return new ConditionChoice(_sharedData);
            }

            if (_redo)
            {
                _sharedData.RedoTrial = true;
                return new ConditionChoice(_sharedData);
            }

            return this;
        }

        public override void Exit()
        {
            _sharedData.ValidationPopup.QuitButtonOnClick.RemoveListener(OnQuitClicked);
            _sharedData.ValidationPopup.RedoButtonOnClick.RemoveListener(OnRedoClicked);
            _sharedData.ValidationPopup.ValidateButtonOnClick.RemoveListener(OnValidateClicked);
            _sharedData.ValidationPopup.Hide();
        }

        public void OnValidateClicked() => _validate = true;
        public void OnRedoClicked() => _redo = true;
        public void OnQuitClicked() => QuitManager.Instance.Quit();
    }
}
