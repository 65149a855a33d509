/*
 * Named interface colours; Blue and Orange reuse the LorreNix colours, so both apps match.
 */
using UnityEngine;

namespace MCT.UI.Constants
{
    public static class AppColor
    {
        public static readonly Color LightGrey = new Color32(185, 185, 185, 255);
        public static readonly Color Blue = LorreNix.SolviraColor.Blue;
        public static readonly Color Orange = LorreNix.SolviraColor.Orange;
    }
}
