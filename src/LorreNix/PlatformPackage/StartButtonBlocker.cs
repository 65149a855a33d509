/*
 * Shows a start button only once the MotionVR manager allows starting, and otherwise shows this
 * object's first child in its place. The blocker copies the button's rectangle once, then each
 * frame shows exactly one of the two.
 */
using UnityEngine;
using UnityEngine.UI;
using LorreNix.PlatformPackage;

namespace LorreNix.PlatformPackage
{
    public class StartButtonBlocker : MonoBehaviour
    {
        public GameObject startButton;

        private void Start()
        {
            if (startButton)
            {
                // Copies anchors, position and size so the blocker sits exactly over the button;
                // skipped when no button is assigned.
                RectTransform rectTr = gameObject.GetComponent<RectTransform>();
                RectTransform trButton = startButton.GetComponent<RectTransform>();
                rectTr.anchorMin = trButton.anchorMin;
                rectTr.anchorMax = trButton.anchorMax;
                rectTr.anchoredPosition = trButton.anchoredPosition;
                rectTr.sizeDelta = trButton.sizeDelta;
            }
            Update();
        }

        void Update()
        {
            // True for optional usage, for needed usage once running, and for any other usage once
            // past initialization.
            bool state = (
                        (MotionVR_Manager.Instance.usage == Usage.Optionnal) ||
                        (MotionVR_Manager.Instance.usage == Usage.Needed && MotionVR_Manager.GetState() == State.Running) ||
                        (MotionVR_Manager.Instance.usage != Usage.Needed && MotionVR_Manager.GetState() != State.Initialization)
            );
            transform.GetChild(0).gameObject.SetActive(!state);
            if(startButton)
            {
                startButton.SetActive(state);
            }
        }
    }
}
