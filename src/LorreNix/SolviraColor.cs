using UnityEngine;

namespace LorreNix
{
    /// <summary>
    /// The application's own colours (the blue is the one of the platform panel's sliders).
    /// </summary>
    public static class SolviraColor
    {
        public static readonly Color Blue = new Color32(31, 164, 222, 255);
        public static readonly Color Orange = new Color32(245, 140, 40, 255);
    }
}
