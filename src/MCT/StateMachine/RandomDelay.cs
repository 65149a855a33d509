/*
 * Waits a random 1.5 to 2.5 s after positioning. Enter shows the interruption button, hides the
 * start button and hooks the click; Process returns Interrupting when clicked, or Pretesting when
 * the delay has run out. Its ProgressPart is added to the bar by Pretesting's Exit, not here.
 */
namespace MCT.StateMachine
{
    public class RandomDelay : State
    {
        const float _minDelay = 1.5f;
        const float _maxDelay = 2.5f;

        private float _delay;
        private float _remainingDelay;
        private bool _interrupted;
        public const float ProgressPart = 0.2f;

        public RandomDelay(SharedData sharedData) : base(sharedData)
        {
        }

        public override void Enter()
        {
            _delay = UnityEngine.Random.Range(_minDelay, _maxDelay);
            // One frame is added because Process subtracts deltaTime before testing, so the whole
            // drawn delay elapses.
            _remainingDelay = _delay + UnityEngine.Time.deltaTime;
            _sharedData.InterruptionButton.gameObject.SetActive(true);
            _sharedData.StartButton.gameObject.SetActive(false);
            _sharedData.InterruptionButton.onClick.AddListener(OnInterruptionClicked);
        }

        public override void Exit()
        {
            _sharedData.InterruptionButton.onClick.RemoveListener(OnInterruptionClicked);
        }

        public override State Process()
        {
            _remainingDelay -= UnityEngine.Time.deltaTime;

            if (_interrupted)
            {
                return new Interrupting(_sharedData);
            }

            if (_remainingDelay <= 0)
            {
                return new Pretesting(_sharedData);
            }

            return this;
        }

        void OnInterruptionClicked()
        {
            _interrupted = true;
        }
    }
}
