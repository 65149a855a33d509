/*
 * Byte-backed flag values, each a distinct bit, so they can combine.
 */
namespace I2.Loc
{
    public enum TranslationFlag : byte
    {
        Normal = 0x01,
        AutoTranslated = 0x02
    }
}
