using System;

namespace LorreNix.Parameters
{
    /// <summary>
    /// A slider's range, its value, and whether it moves by whole steps.
    /// </summary>
    [Serializable]
    public class SliderInfo
    {
        public float BeginValue;
        public float EndValue;
        public float DefaultValue;
        public bool MovePlain;

        public SliderInfo(float beginValue, float endValue, float defaultValue, bool movePlain)
        {
            BeginValue = beginValue;
            EndValue = endValue;
            DefaultValue = defaultValue;
            MovePlain = movePlain;
        }
    }
}
