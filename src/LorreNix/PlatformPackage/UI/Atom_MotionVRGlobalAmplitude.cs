using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace LorreNix.PlatformPackage.UI
{
    /// <summary>
    /// Atom that controls the Global amplitude (MotionVR).
    /// </summary>
    [ExecuteInEditMode]
    public class Atom_MotionVRGlobalAmplitude : MonoBehaviour
    {
        /// <summary>
        /// Allow you to change the background of the Slider
        /// </summary>
        public bool darkMode = true;

        /// <summary>
        /// Text that represents the current value of the Slider
        /// </summary>
        public Text AmplitudeText;

        /// <summary>
        /// Slider that represent the value of the Global amplitude and allow you to change it.
        /// </summary>
        public Slider Amplitude;

        /// <summary>
        /// Array of buttons that send preset commands to MotionVR Manager to change amplitude.
        /// </summary>
        public Button[] Presets;
        
        Transform handleLightMode;

        private void Start()
        {
            if (Application.isPlaying)
            {
                Amplitude.onValueChanged = new Slider.SliderEvent();
                Amplitude.onValueChanged.AddListener((value) => ForceAmplitude(value));

                for (int i = 0; i < Presets.Length; i++)
                {
                    int presetIndex = i;
                    Presets[i].onClick = new Button.ButtonClickedEvent();
                    Presets[i].onClick.AddListener(() => {
                        Debug.Log($"Press button {presetIndex} : { presetIndex * 0.25f }");
                        SetAmplitude(Mathf.Clamp01(presetIndex * 0.25f));
                    });
                }

                Update();
            }

            AmplitudeText.color = darkMode ? new Color(1f, 1f, 1f) : new Color(64f / 255f, 64f / 255f, 66f / 255f);
            if (handleLightMode == null)
                handleLightMode = Amplitude.transform.Find("Handle Slide Area/Handle/HandleLightMode");
            handleLightMode.gameObject.SetActive(!darkMode);
        }

        private void Update()
        {
            if (Application.isPlaying)
            {
                AmplitudeText.text = TranslateText.GetTranslation("Global: ", "Global : ") + (MotionVR_Manager.FactorGlobal * 100).ToString("F0") + "%";
                Amplitude.value = MotionVR_Manager.FactorGlobal;

                Amplitude.interactable = !MotionVR_Manager.IsPresetCoroutineRunning();

                foreach (var p in Presets)
                {
                    p.interactable = !MotionVR_Manager.IsPresetCoroutineRunning();
                }
            } else
            {
                AmplitudeText.color = darkMode ? new Color(1f, 1f, 1f) : new Color(64f / 255f, 64f / 255f, 66f / 255f);
                if (handleLightMode == null)
                    handleLightMode = Amplitude.transform.Find("Handle Slide Area/Handle/HandleLightMode");
                handleLightMode.gameObject.SetActive(!darkMode);
            }
            
        }

        /// <summary>
        /// Allow the Global amplitude to be changed by the given amount without using the amplitude decrease presets.
        /// </summary>
        /// <param name="value">Amplitude modifier value</param>
        public void ForceAmplitude(float value)
        {
            if (MotionVR_Manager.FactorGlobal != value)
                MotionVR_Manager.FactorGlobal = value;
        }

        /// <summary>
        /// Starts to bring step by step the amplitude of the Global amplitude to the given value. It uses the amplitude decrease presets.
        /// </summary>
        /// <param name="value">Amplitude modifier value</param>
        public void SetAmplitude(float value)
        {
            if (MotionVR_Manager.FactorGlobal != value)
                MotionVR_Manager.SetFactorPreset(value);
        }
    }
}
