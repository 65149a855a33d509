/*
 * Options None, PerSegment and PerLine; None is zero and therefore the default.
 */
namespace UnityEngine.UI.Extensions
{
    public enum ResolutionMode
    {
        None,
        PerSegment,
        PerLine,
    }
}
