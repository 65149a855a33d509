/// <summary>
/// Enum of two status kinds: UI component (0) or MonoBehaviour (1).
/// </summary>
public enum ParameterStatusType
{
    UI_COMPONENT,
    MONOBEHAVIOUR,
}
