/*
 * Popup with quit and redo buttons whose click events are exposed so callers can add their own
 * listeners. Show and Hide just toggle the popup's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

namespace MCT.UI
{
    public class InterruptionPopup : MonoBehaviour
    {
        [Tooltip("Link to the quit button")]
        [SerializeField]
        private Button _quitButton;

        [Tooltip("Link to the redo button")]
        [SerializeField]
        private Button _redoButton;

        /// <summary>
        /// Returns the button's live onClick event, not a copy.
        /// </summary>
        public Button.ButtonClickedEvent QuitButtonEvents { get { return _quitButton.onClick; } }

        public Button.ButtonClickedEvent RedoButtonEvents { get { return _redoButton.onClick; } }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
