/*
 * Keeps the exercise's single current state; the scene references set in the inspector become one
 * SharedData, handed to the first state, which ConditionChoice and InitTranslation pass on to the
 * states they create.
 */
using System.Collections.Generic;
using MCT.UI;
using UnityEngine;
using UnityEngine.UI;

namespace MCT.StateMachine
{
    /// <summary>
    /// Runs the exercise: builds the shared data from the scene's elements, enters
    /// <see cref="WaitingStart"/> at Start and switches state whenever Process returns another one.
    /// </summary>
    public class StateMachineDriver : MonoBehaviour
    {
        [SerializeField] private Button _startButton;
        [SerializeField] private Button _interruptionButton;
        [SerializeField] private InterruptionPopup _interruptionPopup;
        [SerializeField] private ValidationPopup _validationPopup;
        [SerializeField] private WeightSymmetryPopup _weightSymmetryPopup;
        [SerializeField] private CircularProgressIndicator _circularProgressIndicator;

        /// <summary>
        /// ConditionChoice indexes this list by the condition index, so its order has to follow the
        /// translation order held in SharedData.
        /// </summary>
        [Tooltip("The 6 conditions, in the order of the protocol.")]
        [SerializeField] private List<Condition> _conditions = new List<Condition>();
        [SerializeField] private List<LineRendererDrawer> _lineRendererDrawers = new List<LineRendererDrawer>();

        private State _currentState;

        private void Start()
        {
            var sharedData = new SharedData(_startButton, _interruptionButton, _interruptionPopup, _validationPopup,
                _weightSymmetryPopup, _circularProgressIndicator, _conditions, _lineRendererDrawers);
            _currentState = new WaitingStart(sharedData);
            _currentState.Enter();
        }

        private void Update()
        {
            State next = _currentState.Process();
            // States compare by reference: returning this keeps the state, while any new object,
            // even of the same type, triggers Exit and Enter.
            if (next != _currentState)
            {
                // The new state's first Process runs only on the next frame.
                _currentState.Exit();
                next.Enter();
                _currentState = next;
                Debug.Log($"[MCT] {next.GetType().Name}");
            }
        }
    }
}
