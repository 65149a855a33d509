/// <summary>
/// Enum of nine UI control kinds, including three slider-block variants.
/// </summary>
public enum ParameterUIComponentType
{
    INPUTFIELD,
    TEXT,
    DROPDOWN,
    TOGGLE,
    SWITCH,
    SLIDER,
    SLIDERBLOCK_Value,
    SLIDERBLOCK_Percentage,
    SLIDERBLOCK_V2,
}
