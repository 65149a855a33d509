/*
 * Binds a slider to StaticVR_Manager.Instance.sensitivity, showing it in percent while the manager
 * stores a fraction. Update copies the manager value back into the slider and label every frame,
 * so the manager's value is the one the UI reflects.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorreNix.PlatformPackage.UI
{
    public class Atom_StaticVRSettings : MonoBehaviour
    {
        public Text SensitivityText;
        public Slider Sensitivity;

        void Start()
        {
            Sensitivity.onValueChanged = new Slider.SliderEvent();
            // Slider 250 gives 2.5. Slider 5 gives 0.05, which is clamped up to 0.1, so the kept
            // range is 10% to 300%.
            Sensitivity.onValueChanged.AddListener((float value) => SetSensitivityValue(Mathf.Clamp(value / 100.0f, 0.1f, 3.0f)));
            // With whole numbers on, the slider rounds the value Update gives it. The change event
            // then writes that rounded percent back to the manager.
            Sensitivity.wholeNumbers = true;
            Update();
        }

        // Update is called once per frame
        void Update()
        {
            SensitivityText.text = TranslateText.GetTranslation("Sensitivity: ", "Sensibilité : ") + (StaticVR_Manager.Instance.sensitivity * 100.0f).ToString("F2") + "%";
            Sensitivity.value = StaticVR_Manager.Instance.sensitivity * 100.0f;
        }
        public void SetSensitivityValue(float value)
        {
            if(StaticVR_Manager.Instance.sensitivity != value)
            {
                StaticVR_Manager.Instance.sensitivity = value;
            }
        }

    }
}
