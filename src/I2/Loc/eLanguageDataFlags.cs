/*
 * Enum of three distinct bit values that can be combined.
 */
using I2.Loc.SimpleJSON;
using UnityEngine;

namespace I2.Loc
{
    public enum eLanguageDataFlags
    {
        DISABLED = 0x00000001,
        KEEP_LOADED = 0x00000002,
        NOT_LOADED = 0x00000004,
    }
}
