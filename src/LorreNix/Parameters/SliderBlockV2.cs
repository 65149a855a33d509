using UnityEngine;

namespace LorreNix.Parameters
{
    /// <summary>
    /// A slider value between Min and Max, taken from a raw value that is clamped and, with
    /// discrete steps, rounded.
    /// </summary>
    public class SliderBlockV2 : MonoBehaviour
    {
        [SerializeField] private float _rawValue;

        public float Min { get; set; }
        public float Max { get; set; } = 1f;
        public bool UseDiscreteSteps { get; set; }

        public float RawValue
        {
            set { _rawValue = value; }
        }

        public float Value
        {
            get
            {
                float value = Mathf.Clamp(_rawValue, Min, Max);
                return UseDiscreteSteps ? Mathf.Round(value) : value;
            }
        }
    }
}
