/*
 * Per-pixel colour functions shaped to be passed to TextureUtilities.ApplyPixelOperation, each
 * replacing or flattening the alpha channel.
 */
using UnityEngine;

/// <summary>
/// Holds multiple standard texture pixel operations.
/// </summary>
public static class PixelOperation
{
    public static Color32 ReplaceWhenMatch(Color32 src, System.Func<Color32, bool> search, Color32 replacement)
    {
        return search(src) ? replacement : src;
    }
    public static Color32 ReplaceTransparentPixelByWhite(Color32 src)
    {
        return ReplaceWhenMatch(src, pixel => pixel.a == 0, Color.white);
    }
    public static Color32 WhitenTransparency(Color32 src)
    {
        // For example, alpha 64 gives 0.25, so the colour moves 75% toward white and then becomes
        // opaque, as if drawn over a white background.
        var alpha = (float)src.a / 255;
        src = Color32.Lerp(src, new Color32(255, 255, 255, 255), 1 - alpha);
        src.a = 255;
        return src;
    }
    public static Color32 RemoveTransparency(Color32 src)
    {
        src.a = 255;
        return src;
    }
}
