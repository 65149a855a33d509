/*
 * Stand-in for Unity's Input: the keys and the pointer position the person feeds through the
 * player (Engine.PressKey, Engine.MousePosition). A pressed key is down for the next frame and
 * held for as long as it was asked; the "Horizontal"/"Vertical" axes read the arrow keys.
 */
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        F = 102,
        KeypadDivide = 267,
        KeypadMinus = 269,
        KeypadPlus = 270,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        JoystickButton3 = 333,
        JoystickButton4 = 334,
        JoystickButton5 = 335
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, float> _heldUntil = new Dictionary<KeyCode, float>();
        internal static Vector3 _mousePosition;

        internal static void Press(KeyCode key, float seconds)
        {
            _down.Add(key);
            _heldUntil[key] = Time.realtimeSinceStartup + seconds;
        }

        internal static void EndFrame()
        {
            _down.Clear();
            if (Engine.FrameCount == 0) _heldUntil.Clear();
            foreach (KeyCode key in _heldUntil.Where(k => k.Value < Time.realtimeSinceStartup).Select(k => k.Key).ToList())
                _heldUntil.Remove(key);
        }

        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKey(KeyCode key) => _down.Contains(key) || _heldUntil.ContainsKey(key);

        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
                default: throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        public static Vector3 mousePosition => _mousePosition;
    }
}
