/*
 * Turns ints or loosely written names into enum values, logging a warning and returning the
 * caller's default when nothing fits. The name parser first tries an exact, case-insensitive
 * parse, then falls back to scanning the members in order.
 */
using UnityEngine;

public class EnumParser : MonoBehaviour {

    public static T Parse<T>(int index, T defaultValue = default(T))
    {
        if (index < 0 || index >= System.Enum.GetValues(typeof(T)).Length)
        {
            Debug.LogWarning("[EnumParser] Incorrect index detected. The default value will be used.");
            return defaultValue;
        }
        // The int is boxed and unboxed straight to T, so the result is the member whose numeric
        // value equals index.
        return (T)(object)index;
    }

    public static T Parse<T>(string name, T defaultValue = default(T)) where T : struct
    {
        T value;
        if (System.Enum.TryParse(name, true, out value))
            return value;

        else
        {
            for (int i = 0; i < System.Enum.GetValues(typeof(T)).Length; i++)
            {
                T member = (T)System.Enum.GetValues(typeof(T)).GetValue(i);

                // The first member whose lowercase name contains the input, or is contained in it,
                // wins. With members Red and DarkRed, the input dark returns DarkRed.
                if (NamesFilterMatch(member.ToString(), name))
                {
                    Debug.LogWarning("[EnumParser] Incorrect name detected \"" + name + "\". Use " + member + " instead.");
                    return member;
                }
            }

            Debug.LogWarning("[EnumParser] Incorrect name detected \"" + name + "\". The default value will be used.");
            return defaultValue;
        }
    }

    static bool NamesFilterMatch(string a, string b)
    {

        if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
            return false;

        string la = a.ToLowerInvariant();
        string lb = b.ToLowerInvariant();
        return la.Contains(lb) || lb.Contains(la);
    }

}
