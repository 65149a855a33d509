/*
 * Shows live weight and centre-of-pressure cursors read from StaticVR_Manager. In play mode, Start
 * wires the tare button, and Update refreshes the weight text at most every half second while
 * moving the cursors every frame. The left and right cursors appear only for two force plate
 * types. In edit mode, Update only reapplies the dark or light colours.
 */
using UnityEngine;
using UnityEngine.UI;
using LorreNix.GPv3Integration.Settings;

namespace LorreNix.PlatformPackage.UI
{
    [ExecuteInEditMode]
    public class Atom_StaticVRFeedback : MonoBehaviour
    {
        public bool darkMode = true;

        public Text WeightText;

        public RectTransform cursorLeft;
        public RectTransform cursorRight;
        public RectTransform cursorGlobal;

        public Button TareButton;

        public Image Background;

        /// <summary>
        /// Starts at DateTime.MinValue, so the first Update in play mode writes the weight text at
        /// once.
        /// </summary>
        System.DateTime _lastUpdate;
        void Start()
        {
            if (Application.isPlaying)
            {
                // A fresh event drops any listeners set in the inspector, leaving Tare as the
                // button's only action.
                TareButton.onClick = new Button.ButtonClickedEvent();
                TareButton.onClick.AddListener(() => Tare());
                // Calling Update here sets the text and cursors before the first frame is drawn.
                Update();
            }
            WeightText.color = darkMode ? new Color(1.0f, 1.0f, 1.0f) : new Color(0.2509804f, 0.2509804f, 0.2588235f);
            Background.color = darkMode ? new Color(0.2924528f, 0.2924528f, 0.2924528f) : new Color(1.0f, 1.0f, 1.0f);
        }

        // Update is called once per frame
        void Update()
        {
            if (Application.isPlaying)
            {
                // Throttles the weight text to at most two refreshes per second; the cursors below
                // still move every frame.
                if ((System.DateTime.Now - _lastUpdate).TotalSeconds > 0.5)
                {
                    WeightText.text = TranslateText.GetTranslation("Weight: ", "Poids : ") + Conversion.ConvertToCurrentUnitSystemToString(StaticVR_Manager.GetWeight(), Units.Mass_kg, 2, "");
                    _lastUpdate = System.DateTime.Now;
                }
                // Maps a clamped CoP from the -1..1 range to 0..1 anchors: (0,0) lands at
                // (0.5,0.5), the centre, and (1,-1) at (1,0).
                cursorGlobal.anchorMin = cursorGlobal.anchorMax = (StaticVR_Manager.ClampCoP(StaticVR_Manager.GetCoP()) + Vector2.one) * 0.5f;
                if (DeviceSettings.GetForcePlateDevice() == ForcePlateDevice.KFORCE_PLATES || DeviceSettings.GetForcePlateDevice() == ForcePlateDevice.MOTIONVR_PLATES)
                {
                    cursorLeft.gameObject.SetActive(true);
                    cursorRight.gameObject.SetActive(true);
                    // Both device types read the KFORCE plates instance for the per-foot CoP.
                    cursorLeft.anchorMin = cursorLeft.anchorMax = (StaticVR_Manager.ClampCoP(ForcePlateDevice_KFORCEPlates.Current.GetLeftPlatformCoP()) + Vector2.one) * 0.5f;
                    cursorRight.anchorMin = cursorRight.anchorMax = (StaticVR_Manager.ClampCoP(ForcePlateDevice_KFORCEPlates.Current.GetRightPlatformCoP()) + Vector2.one) * 0.5f;
                }
                else
                {
                    cursorLeft.gameObject.SetActive(false);
                    cursorRight.gameObject.SetActive(false);
                }

            }
            else
            {
                WeightText.color = darkMode ? new Color(1.0f, 1.0f, 1.0f) : new Color(0.2509804f, 0.2509804f, 0.2588235f);
                // In edit mode the light background is half transparent, unlike the opaque one set
                // in Start.
                Background.color = darkMode ? new Color(0.2924528f, 0.2924528f, 0.2924528f) : new Color(1.0f, 1.0f, 1.0f, 0.5f);
            }
        }

        public void Tare()
        {
            StaticVR_Manager.Tare();
        }
    }
}
