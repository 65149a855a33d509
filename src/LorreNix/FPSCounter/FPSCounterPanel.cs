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

        bool _currentState;


        /// UNITY FUNCTION ///

        // Start is called before the first frame update
        void Start()
        {
            foreach (Transform child in transform) child.gameObject.SetActive(_currentState);
        }

        Coroutine C_UpdateValue;
        // Update is called once per frame
        void Update()
        {
            if (C_UpdateValue == null)
            {
                C_UpdateValue = StartCoroutine(_UpdateValue());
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
            C_UpdateValue = null;
        }

        /// PRIVATE FUNCTION ///

        IEnumerator _UpdateValue()
        {
            float fpsValue = 0;
            float TargetFPS = 90f;
            while (true)
            {
                fpsValue = 1 / Time.smoothDeltaTime;

                Color CurrentColor;
                if (fpsValue >= TargetFPS / 2)
                {
                    CurrentColor = Color.Lerp(new Color(1, 0.5f, 0), Color.green, (2 * ((fpsValue) / TargetFPS - 0.5f)));
                }
                else
                {
                    CurrentColor = Color.Lerp(Color.red, new Color(1, 0.5f, 0), (2 * ((fpsValue) / TargetFPS)));
                }

                TextValue.text = "<color=#" + ColorUtility.ToHtmlStringRGB(CurrentColor) + ">" + fpsValue.ToString("F0") + "</color>";

                yield return new WaitForSecondsRealtime(0.5f);
            }
        }
    }
}
