/*
 * First waiting state: it hooks the start button on Enter, moves to WaitingConnections after a
 * click, and unhooks the button on Exit.
 */
namespace MCT.StateMachine
{
    public class WaitingStart : State
    {
        private bool _startClicked;

        public WaitingStart(SharedData sharedData) : base(sharedData)
        {
        }

        public override void Enter()
        {
            _sharedData.StartButton.onClick.AddListener(OnStartButtonClicked);
        }

        public override State Process()
        {
            if (_startClicked)
            {
                return new WaitingConnections(_sharedData);
            }

            return this;
        }

        public override void Exit()
        {
            _sharedData.StartButton.onClick.RemoveListener(OnStartButtonClicked);
        }

        void OnStartButtonClicked()
        {
            _startClicked = true;
        }
    }
}
