using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace LorreNix.PlatformPackage.UI
{
    /// <summary>
    /// Atom that controls the MotionVR sliders and the flexible mode.
    /// </summary>
    public class Atom_MotionVRSettings : MonoBehaviour
    {
        /// <summary>
        /// UI element that is used to show the percentage of MotionVR Y and X values.
        /// </summary>
        public RectTransform Cursor;

        /// <summary>
        /// UI element that is used to show the percentage of MotionVR Y and X values.
        /// </summary>
        public UILineRenderer AllFactorsFeedback;

        /// <summary>
        /// Text that diplays information for the Rear amplitude factor
        /// </summary>
        public Text RearText;

        /// <summary>
        /// Slider that displays and controls the Rear amplitude factor
        /// </summary>
        public Slider RearSlider;

        /// <summary>
        /// Text that diplays information for the Front amplitude factor
        /// </summary>
        public Text FrontText;

        /// <summary>
        /// Slider that displays and controls the Front amplitude factor
        /// </summary>
        public Slider FrontSlider;

        /// <summary>
        /// Text that diplays information for the Left amplitude factor
        /// </summary>
        public Text LeftText;

        /// <summary>
        /// Slider that displays and controls the Left amplitude factor
        /// </summary>
        public Slider LeftSlider;

        /// <summary>
        /// Text that diplays information for the Right amplitude factor
        /// </summary>
        public Text RightText;

        /// <summary>
        /// Slider that displays and controls the Right amplitude factor
        /// </summary>
        public Slider RightSlider;

        /// <summary>
        /// Text that diplays information for the Bottom amplitude factor
        /// </summary>
        public Text BottomText;

        /// <summary>
        /// Slider that displays and controls the Bottom amplitude factor
        /// </summary>
        public Slider BottomSlider;

        /// <summary>
        /// Text that diplays information for the Top amplitude factor
        /// </summary>
        public Text TopText;

        /// <summary>
        /// Slider that displays and controls the Top amplitude factor
        /// </summary>
        public Slider TopSlider;

        /// <summary>
        /// Toggle that governs if the Manual control is activated or not.
        /// </summary>
        public Toggle ManualControlToggle;

        /// <summary>
        /// Toggle that governs if the Flexible mode is activated or not.
        /// </summary>
        public Toggle FlexibleModeToggle;

        /// <summary>
        /// Parent of all the flexible mode apparition UI
        /// </summary>
        public GameObject FlexibleModeSettings;

        /// <summary>
        /// Text that diplays the factor value for the flexible mode.
        /// </summary>
        public Text FlexibleModeSmoothnessText;

        /// <summary>
        /// Slider that displays and controls the Flexible mode factor value and send it to Static Manager.
        /// </summary>
        public Slider FlexibleModeSmoothnessSlider;
        Image FlexibleModeSmoothnessSliderImage;

        private void Start()
        {
            ManualControlToggle.onValueChanged = new Toggle.ToggleEvent();
            ManualControlToggle.onValueChanged.AddListener((bool value) => ToggleManualControl(value));

            FlexibleModeToggle.onValueChanged.RemoveAllListeners();
            FlexibleModeToggle.onValueChanged.AddListener((bool value) => ToggleFlexibleMode(value));

            RearSlider.onValueChanged = new Slider.SliderEvent();
            RearSlider.onValueChanged.AddListener((float value) => SetRearFactor(value));

            FrontSlider.onValueChanged = new Slider.SliderEvent();
            FrontSlider.onValueChanged.AddListener((float value) => SetFrontFactor(value));

            LeftSlider.onValueChanged = new Slider.SliderEvent();
            LeftSlider.onValueChanged.AddListener((float value) => SetLeftFactor(value));

            RightSlider.onValueChanged = new Slider.SliderEvent();
            RightSlider.onValueChanged.AddListener((float value) => SetRightFactor(value));

            BottomSlider.onValueChanged = new Slider.SliderEvent();
            BottomSlider.onValueChanged.AddListener((float value) => SetBottomFactor(value));

            TopSlider.onValueChanged = new Slider.SliderEvent();
            TopSlider.onValueChanged.AddListener((float value) => SetTopFactor(value));

            FlexibleModeSmoothnessSlider.onValueChanged.AddListener((float value) => SetFlexibleModeSmoothness());
            
            FlexibleModeSmoothnessSliderImage = FlexibleModeSmoothnessSlider.transform.Find("Fill Area/Fill")?.GetComponent<Image>();
            Update();
        }

        void Update()
        {
            var modifierPos = new Vector2(MotionVR_Manager.GetSentModifiers().Roll, MotionVR_Manager.GetSentModifiers().Pitch);
            Cursor.anchorMin = Cursor.anchorMax = (((modifierPos.magnitude > 1) ? modifierPos.normalized : modifierPos) + Vector2.one) * 0.5f;
            MotionVRFactorsFeedback(AllFactorsFeedback, 64);

            ManualControlToggle.isOn = MotionVR_Manager.ManualControlEnabled;
            FlexibleModeToggle.isOn = MotionVR_Manager.FlexibleModeEnabled;

            RearText.text = TranslateText.GetTranslation("Rear", "Arrière") + " " + (MotionVR_Manager.FactorRear * 100).ToString("F0") + "%";
            RearSlider.value = MotionVR_Manager.FactorRear;

            FrontText.text = TranslateText.GetTranslation("Front", "Avant") + " " + (MotionVR_Manager.FactorFront * 100).ToString("F0") + "%";
            FrontSlider.value = MotionVR_Manager.FactorFront;

            LeftText.text = TranslateText.GetTranslation("Left", "Gauche") + " " + (MotionVR_Manager.FactorLeft * 100).ToString("F0") + "%";
            LeftSlider.value = MotionVR_Manager.FactorLeft;

            RightText.text = TranslateText.GetTranslation("Right", "Droite") + " " + (MotionVR_Manager.FactorRight * 100).ToString("F0") + "%";
            RightSlider.value = MotionVR_Manager.FactorRight;

            BottomText.text = TranslateText.GetTranslation("Bottom", "Bas") + " " + (MotionVR_Manager.FactorBottom * 100).ToString("F0") + "%";
            BottomSlider.value = MotionVR_Manager.FactorBottom;

            TopText.text = TranslateText.GetTranslation("Top", "Haut") + " " + (MotionVR_Manager.FactorTop * 100).ToString("F0") + "%";
            TopSlider.value = MotionVR_Manager.FactorTop;

            FlexibleModeSmoothnessText.text = TranslateText.GetTranslation("Flexible mode smoothness", "Lissage du mode souple") + " " + StaticVR_Manager.GetFlexibleModeSmoothness().ToString("F2");
            FlexibleModeSmoothnessSlider.interactable = MotionVR_Manager.FlexibleModeEnabled;
            FlexibleModeSmoothnessSlider.normalizedValue = Mathf.InverseLerp(0.1f, 1.5f, StaticVR_Manager.GetFlexibleModeSmoothness());
            FlexibleModeSmoothnessSliderImage.color = MotionVR_Manager.FlexibleModeEnabled ? new Color32(31, 164, 222, 255) : new Color32(185, 185, 185, 255);
        }


        private void MotionVRFactorsFeedback(UILineRenderer lineRenderer, int pointsCount = 100)
        {
            Vector2[] points = new Vector2[pointsCount];

            for (int i = 0; i < pointsCount; i++)
            {
                float angle = i * 360f / (pointsCount - 1f);

                float x = Mathf.Cos(angle * Mathf.Deg2Rad) * (angle > 90 && angle < 270 ? MotionVR_Manager.CurrentDynamicPlatformDevice?.FactorLeft : MotionVR_Manager.CurrentDynamicPlatformDevice?.FactorRight) ?? 0;
                float y = Mathf.Sin(angle * Mathf.Deg2Rad) * (angle > 0 && angle < 180 ? MotionVR_Manager.CurrentDynamicPlatformDevice?.FactorRear : MotionVR_Manager.CurrentDynamicPlatformDevice?.FactorFront) ?? 0;
                points[i] = (new Vector2(x, y) + Vector2.one) / 2;
            }

            lineRenderer.Points = points;
        }

        /// <summary>
        /// Changes the value of the ManualControl from MotionVR.
        /// </summary>
        /// <param name="value">Should we use the Manual values</param>
        public void ToggleManualControl(bool value)
        {
            if (MotionVR_Manager.ManualControlEnabled != value)
                MotionVR_Manager.ManualControlEnabled = value;
        }

        /// <summary>
        /// Changes the value of the FlexibleMode from MotionVR.
        /// </summary>
        /// <param name="value">Should we use the flexible mode</param>
        public void ToggleFlexibleMode(bool value)
        {
            if (MotionVR_Manager.FlexibleModeEnabled != value)
                MotionVR_Manager.FlexibleModeEnabled = value;
        }

        /// <summary>
        /// Changes the value of the amplitude factor of the Rear amplitude factor.
        /// </summary>
        /// <param name="value">New amplitude factor</param>
        public void SetRearFactor(float value)
        {
            if (MotionVR_Manager.FactorRear != value)
                MotionVR_Manager.FactorRear = value;
        }
        /// <summary>
        /// Changes the value of the amplitude factor of the Front amplitude factor.
        /// </summary>
        /// <param name="value">New amplitude factor</param>
        public void SetFrontFactor(float value)
        {
            if (MotionVR_Manager.FactorFront != value)
                MotionVR_Manager.FactorFront = value;
        }
        /// <summary>
        /// Changes the value of the amplitude factor of the Left amplitude factor.
        /// </summary>
        /// <param name="value">New amplitude factor</param>
        public void SetLeftFactor(float value)
        {
            if (MotionVR_Manager.FactorLeft != value)
                MotionVR_Manager.FactorLeft = value;
        }

        /// <summary>
        /// Changes the value of the amplitude factor of the Right amplitude factor.
        /// </summary>
        /// <param name="value">New amplitude factor</param>
        public void SetRightFactor(float value)
        {
            if (MotionVR_Manager.FactorRight != value)
                MotionVR_Manager.FactorRight = value;
        }

        /// <summary>
        /// Changes the value of the amplitude factor of the Bottom amplitude factor.
        /// </summary>
        /// <param name="value">New amplitude factor</param>
        public void SetBottomFactor(float value)
        {
            if (MotionVR_Manager.FactorBottom != value)
                MotionVR_Manager.FactorBottom = value;
        }

        /// <summary>
        /// Changes the value of the amplitude factor of the Top amplitude factor.
        /// </summary>
        /// <param name="value">New amplitude factor</param>
        public void SetTopFactor(float value)
        {
            if (MotionVR_Manager.FactorTop != value)
                MotionVR_Manager.FactorTop = value;
        }

        /// <summary>
        /// Changes the Flexible mode factor of the Flexible Mode factor.
        /// </summary>
        public void SetFlexibleModeSmoothness()
        {
            StaticVR_Manager.SetFlexibleModeSmoothness(Mathf.Lerp(0.1f, 1.5f, FlexibleModeSmoothnessSlider.normalizedValue));
        }
    }
}
