/*
 * Input field colours: white normally, light red when a value is erroneous.
 */
using UnityEngine;

namespace MCT.UI.Constants
{
    public static class InputFieldStyle
    {
        public static readonly Color NormalColor = Color.white;
        public static readonly Color ErroneousColor = new Color(1f, 0.75f, 0.75f);
    }
}
