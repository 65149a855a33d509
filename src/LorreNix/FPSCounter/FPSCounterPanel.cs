/*
 * Shows a frame-rate readout whose child objects a key toggles on and off. A coroutine refreshes
 * the number every half second and colours it from red through orange to green against a 90 fps
 * target. Update starts the coroutine whenever no handle is stored, and OnDisable clears the
 * handle so that the coroutine restarts after the panel is re-enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LorreNix.FPSCounter
{
    public class FPSCounterPanel : MonoBehaviour
    {
        public Text TextValue;
        public KeyCode showHidePanel = KeyCode.F;

        /// <summary>
        /// Defaults to false, so Start hides every child until the key is first pressed.
        /// </summary>
        bool _currentState;


        /// UNITY FUNCTION ///

        // Start is called before the first frame update
        void Start()
        {
            foreach (Transform child in transform) child.gameObject.SetActive(_currentState);
        }

        Coroutine _updateValueCoroutine;
        // Update is called once per frame
        void Update()
        {
            // Starting here rather than in Start means that a handle cleared by OnDisable is
            // replaced on the next frame.
            if (_updateValueCoroutine == null)
            {
                _updateValueCoroutine = StartCoroutine(UpdateValue());
            }

            if (Input.GetKeyDown(showHidePanel))
            {
                _currentState = !_currentState;
                foreach (Transform child in transform) child.gameObject.SetActive(_currentState);
            }
        }

        // Unity stops the coroutine when the panel is deactivated: Update starts it again.
        void OnDisable()
        {
            _updateValueCoroutine = null;
        }

        /// PRIVATE FUNCTION ///

        IEnumerator UpdateValue()
        {
            float fpsValue = 0;
            float targetFps = 90f;
            while (true)
            {
                // Frame rate is the reciprocal of Unity's smoothed frame time, for example 1 /
                // 0.0111 s gives about 90.
                fpsValue = 1 / Time.smoothDeltaTime;

                Color currentColor;
                // At or above half the target, the colour goes from orange to green with t =
                // 2·(fps/90 − 0.5), so 67.5 fps gives t = 0.5. Below half, it goes from red to
                // orange with t = 2·fps/90, so 22.5 fps gives 0.5. Color.Lerp clamps t, so
                // anything above 90 stays green.
                if (fpsValue >= targetFps / 2)
                {
                    currentColor = Color.Lerp(new Color(1, 0.5f, 0), Color.green, (2 * ((fpsValue) / targetFps - 0.5f)));
                }
                else
                {
                    currentColor = Color.Lerp(Color.red, new Color(1, 0.5f, 0), (2 * ((fpsValue) / targetFps)));
                }

                // Wraps the rounded value in a rich-text colour tag, which the Text renders only
                // when rich text is enabled on it.
                TextValue.text = "<color=#" + ColorUtility.ToHtmlStringRGB(currentColor) + ">" + fpsValue.ToString("F0") + "</color>";

                // Uses real time, so Time.timeScale changes do not alter the refresh rate.
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }
    }
}
