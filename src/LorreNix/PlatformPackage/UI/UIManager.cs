/*
 * Controls the side panel. Awake sets the language. A button slides the main panel open or shut
 * over 0.2 s. Each frame, Update shows or hides device blocks from the configured devices, each
 * manager's usage and whether the device was found. MainPanel and SubPanel show only when their
 * Show flag is set and at least one of their blocks is visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.GPv3Integration.Settings;

namespace LorreNix.PlatformPackage.UI
{
    public class UIManager : MonoBehaviour
    {
        public bool ShowMainPanel = true;
        public bool ShowSubPanel = true;

        public GameObject MainPanel;
        public GameObject SubPanel;

        public GameObject StaticVRBlock;
        public GameObject MotionVRBlock;
        public GameObject MotionVRPlusBlock;
        public GameObject AnalysisBlock;

        public GameObject SubPanel_StaticVRBlock;
        public GameObject SubPanel_MotionVRBlock;
        public GameObject SubPanel_AnalysisBlock;

        public Button OpenCloseButton;
        public RectTransform ButtonArrowImage;
        private RectTransform mainPanelRectTransform;
        /// <summary>
        /// Public so the inspector sets the starting state. Open puts the panel at x 0, closed at x
        /// 512.
        /// </summary>
        public bool isOpened;
        /// <summary>
        /// Stays non-null while the slide runs, so clicks during the animation are ignored.
        /// </summary>
        private Coroutine _moving;

        private void Awake()
        {
            // Running in Awake sets the language before any Start reads translated text.
            CommonSettings.SetI2Language();
        }
        void Start()
        {
            OpenCloseButton.onClick = new Button.ButtonClickedEvent();
            OpenCloseButton.onClick.AddListener(() => TriggerOpenClose());

            mainPanelRectTransform = MainPanel.GetComponent<RectTransform>();
            mainPanelRectTransform.anchoredPosition = new Vector2((isOpened ? 0 : 512), 0);
            ButtonArrowImage.localEulerAngles = new Vector3(0.0f, 0.0f, (isOpened ? 0 : 180));

            Update();
        }

        private void TriggerOpenClose()
        {
            if(_moving == null)
            {
                _moving = StartCoroutine(_TriggerOpenClose());
            }
        }

        IEnumerator _TriggerOpenClose()
        {
            float time = 0.0f;
            float duration = 0.2f;
            // The arrow flips at the start of the slide, but isOpened changes only at the end, so
            // during the slide it still holds the old state.
            ButtonArrowImage.localEulerAngles = new Vector3(0.0f, 0.0f, (isOpened == false ? 0 : 180));

            // At 60 fps the loop runs about 12 frames. On the last step k can exceed 1, and
            // Mathf.Lerp clamps it, so the panel ends exactly at 0 or 512.
            while (time < duration)
            {
                time += Time.deltaTime;
                float k = time / duration;

                if (isOpened)
                {
                    mainPanelRectTransform.anchoredPosition = new Vector2(Mathf.Lerp(0, 512, k), 0);
                }
                else
                {
                    mainPanelRectTransform.anchoredPosition = new Vector2(Mathf.Lerp(512, 0, k), 0);
                }

                yield return new WaitForEndOfFrame();
            }

            isOpened = !isOpened;
            _moving = null;
        }

        void Update()
        {

            // => EN DESSOUS DES FORCEPLATES
            bool isKForce3DPresent = DeviceSettings.GetForcePlateDevice() != ForcePlateDevice.NONE;
            // A block shows when its manager is not disabled. Its sub-panel block also needs the
            // device type configured and the device found.
            bool isStaticVREnabled = StaticVR_Manager.Instance.usage != Usage.Disabled;
            bool isStaticVRFound = StaticVR_Manager.IsFound();

            // => SUR UNE PLATEFORME
            bool isDynamicPlatformPresent = DeviceSettings.GetDynamicPlatformDevice() != DynamicPlatformDevice.NONE;
            bool isMotionVREnabled = MotionVR_Manager.Instance.usage != Usage.Disabled;
            bool isMotionVRFound = MotionVR_Manager.IsFound();
            bool isMotionVRPlusEnabled = MotionVRPlus_Manager.Instance.usage != Usage.Disabled;

            bool showStaticVR = isStaticVREnabled;
            bool showStaticVRSubPanel = isKForce3DPresent && isStaticVREnabled && isStaticVRFound;

            bool showMotionVR = isMotionVREnabled;
            bool showMotionVRSubPanel = isDynamicPlatformPresent && isMotionVREnabled && isMotionVRFound;

            bool showMotionVRPlus = isMotionVRPlusEnabled;

            // The analysis block also needs StaticVR_Manager.IsReady(), even when only MotionVR is
            // enabled.
            bool showAnalysisPanel = (showStaticVR || showMotionVR) && StaticVR_Manager.IsReady();
            // The analysis sub-panel can only show while the analysis block does.
            bool showAnalysisSubPanel = (showStaticVRSubPanel || showMotionVRSubPanel) && showAnalysisPanel;

            /**********Normal panel***********/

            if (StaticVRBlock)
            {
                StaticVRBlock.SetActive(showStaticVR);
            }

            if (SubPanel_StaticVRBlock)
            {
                SubPanel_StaticVRBlock.SetActive(showStaticVRSubPanel);
            }

            if (MotionVRBlock)
            {
                MotionVRBlock.SetActive(showMotionVR);
            }

            if (SubPanel_MotionVRBlock)
            {
                SubPanel_MotionVRBlock.SetActive(showMotionVRSubPanel);
            }

            if (MotionVRPlusBlock)
            {
                MotionVRPlusBlock.SetActive(showMotionVRPlus);
            }

            if (AnalysisBlock)
            {
                AnalysisBlock.SetActive(showAnalysisPanel);
            }

            if (SubPanel_AnalysisBlock)
            {
                SubPanel_AnalysisBlock.SetActive(showAnalysisSubPanel);
            }

            /**********Sub panel***********/

            SubPanel.SetActive(ShowSubPanel && (showStaticVRSubPanel || showMotionVRSubPanel || showAnalysisSubPanel));
            // MotionVRPlus does not count here, so with only MotionVRPlus enabled the main panel
            // stays hidden. MainPanel and SubPanel are used without null checks and must be
            // assigned.
            MainPanel.SetActive(ShowMainPanel && (showStaticVR || showMotionVR || showAnalysisPanel));
        }

    }
}
