/*
 * Wraps a Unity UI slider: plain values pass straight to the slider, while percentages map its
 * normalized position linearly onto the percentage range.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorreNix.Parameters
{
    /// <summary>
    /// A slider with its value range, whose position can also be read and set as a percentage
    /// within a percentage range.
    /// </summary>
    public class SliderBlock : MonoBehaviour
    {
        public Slider Slider_AttachedSlider;

        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private float _minPercentageValue;
        [SerializeField] private float _maxPercentageValue = 100f;

        public float GetMinValue() => _minValue;
        public float GetMaxValue() => _maxValue;
        public float GetValue() => Slider_AttachedSlider.value;
        public void SetValue(float value) => Slider_AttachedSlider.value = value;

        public float GetMinPercentageValue() => _minPercentageValue;
        public float GetMaxPercentageValue() => _maxPercentageValue;
        public void SetMinPercentageValue(float value) => _minPercentageValue = value;
        public void SetMaxPercentageValue(float value) => _maxPercentageValue = value;

        /// <summary>
        /// With a range of 0 to 100 and a normalized position of 0.25 this gives 25; with a range
        /// of 20 to 80 it gives 35.
        /// </summary>
        public float GetPercentage() => Mathf.Lerp(_minPercentageValue, _maxPercentageValue, Slider_AttachedSlider.normalizedValue);
        /// <summary>
        /// InverseLerp clamps to 0 to 1, so a percentage outside the range puts the slider at one
        /// end, and equal minimum and maximum put it at its start.
        /// </summary>
        public void SetPercentage(float percentage) => Slider_AttachedSlider.normalizedValue = Mathf.InverseLerp(_minPercentageValue, _maxPercentageValue, percentage);
    }
}
