/*
 * Copies render textures into readable Texture2D objects and edits their pixels in place. The
 * edits are per-pixel mapping, cropping to the bounding box of non-white pixels, and clearing the
 * white pixels reached from the border. DeleteExternalColor walks a row-indexed copy of the pixels
 * in an inward spiral, one lap of four legs at a time. For each white pixel it checks the
 * neighbour just behind it on the leg and the one on the outer side. The pixel becomes fully
 * transparent unless both neighbours exist and are non-transparent. Each edit is written back
 * before the next pixel is seen, so transparency spreads inward from the edge until it meets
 * non-white content.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds all extensions linked to <c>Textures</c> operations.
/// </summary>
public static class TextureUtilities
{
    /// <summary>
    /// Extract a Texture2D from a render texture.
    /// </summary>
    /// <param name="renderTexture">The RenderTexture to extract a Texture2D from.</param>
    /// <returns></returns>
    public static Texture2D ExtractTexture2DFromRenderTexture(RenderTexture renderTexture)
    {
        // ReadPixels reads from whichever render texture is active, so the previous one is saved
        // here and put back afterwards.
        var currentRT = RenderTexture.active;
        RenderTexture.active = renderTexture;
        // The new texture has the same size as the source and is filled from the origin.
        var extractedTexture = new Texture2D(renderTexture.width, renderTexture.height);

        extractedTexture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        // Apply uploads the read pixels so the texture can also be used on the GPU.
        extractedTexture.Apply();
        
        RenderTexture.active = currentRT;
        return extractedTexture;
    }

    /// <summary>
    /// Apply a pixel operation over each pixel of the texture.
    /// </summary>
    /// <param name="that">The targetted texture.</param>
    /// <param name="pixelOperation">The function to apply.</param>
    /// <returns></returns>
    public static Texture2D ApplyPixelOperation(this Texture2D that, Func<Color32, Color32> pixelOperation)
    {
        // Maps a copy of the pixel array and writes it back in one call; the texture is changed in
        // place and also returned for chaining.
        var pixels = that.GetPixels32();

        for(int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = pixelOperation(pixels[i]);
        }

        that.SetPixels32(pixels);
        return that;
    }
    
    /// <summary>
    /// Delete white edges arround the discriminant image.
    /// </summary>
    /// <param name="that">The targetted image.</param>
    /// <returns></returns>
    public static Texture2D DeleteWhiteEdges(this Texture2D that)
    {
        // The bounds start inverted so that any non-white pixel tightens them; if none is found,
        // the last X stays below the first X.
        var firstNonWhitePixelX = that.width - 1;
        var firstNonWhitePixelY = that.height - 1;
        var lastNonWhitePixelX = 0;
        var lastNonWhitePixelY = 0;

        var pixels = that.GetPixels();
        for(int i = 0; i < pixels.Length; i++)
        {
            // Pixel i lies at column i mod width and row i div width; for example, width 4 and i 6
            // give (2, 1).
            var currentX = i % that.width;
            var currentY = i / that.width;

            // Any pixel other than opaque white counts as content, including transparent ones.
            if (pixels[i] != Color.white)
            {
                firstNonWhitePixelX = Mathf.Min(currentX, firstNonWhitePixelX);
                firstNonWhitePixelY = Mathf.Min(currentY, firstNonWhitePixelY);
                lastNonWhitePixelX = Mathf.Max(currentX, lastNonWhitePixelX);
                lastNonWhitePixelY = Mathf.Max(currentY, lastNonWhitePixelY);
            }
        }

        // Nothing but white: nothing to crop.
        if (lastNonWhitePixelX < firstNonWhitePixelX)
        {
            // An all-white image comes back unchanged and skips the transparent-border pass.
            return that;
        }

        // For example, content spanning x 3 to 10 gives a cropped width of 8.
        var croppedWidth = lastNonWhitePixelX - firstNonWhitePixelX + 1;
        var croppedHeight = lastNonWhitePixelY - firstNonWhitePixelY + 1;
        var croppedPixels = that.GetPixels(firstNonWhitePixelX,
                                           firstNonWhitePixelY,
                                           croppedWidth,
                                           croppedHeight);
        // The crop is read before Resize and written back after it, since the texture's old pixel
        // contents are not kept by resizing.
        that.Resize(croppedWidth, croppedHeight);
        that.SetPixels(0, 0, croppedWidth, croppedHeight, croppedPixels);
                                        
        
        // After cropping, white areas joined to the border are made transparent.
        return that.DeleteExternalColor(Color.white);
    }

    /// <summary>
    /// Delete pixels colored as <c>externalColor</c> that are not surounding the discriminant image.
    /// </summary>
    /// <param name="that">The targetted image.</param>
    /// <param name="externalColor">The color defining the boundary to delete.</param>
    /// <returns></returns>
    public static Texture2D DeleteExternalColor(this Texture2D that,
                                                Color externalColor)
    {
        // FlattenPixelsRows turns the edited 2D array back into the row order SetPixels expects.
        var editedPixels = FlattenPixelsRows(SpiralTraversal(that, (x, y, color, spiralDirection, pixelsRows) =>
                {
                    // Non-white pixels are never changed.
                    if (color != externalColor)
                        return color;

                    var prevMainAxisNeighbor = SpiralPrevMainAxisNeighbor(x, y, spiralDirection, pixelsRows);
                    var prevCrossAxisNeighbor = SpiralPrevCrossAxisNeighbor(x, y, spiralDirection, pixelsRows);

                    // A transparent neighbour counts as absent, which is how the cleared area
                    // spreads from one pixel to the next.
                    var hasMainAxisNeighbor = prevMainAxisNeighbor.HasValue && prevMainAxisNeighbor.Value.a != 0;
                    var hasCrossAxisNeighbor = prevCrossAxisNeighbor.HasValue && prevCrossAxisNeighbor.Value.a != 0;

                    // For example, a white top-left pixel on the first left-to-right leg has no
                    // neighbour on either side and is cleared. The white pixel after it then sees
                    // a cleared neighbour behind it and is cleared too.
                    if (!hasMainAxisNeighbor || !hasCrossAxisNeighbor)
                    {
                        return new Color(0, 0, 0, 0);
                    }
                    return color;
                }
            ));

        that.SetPixels(0, 0, that.width, that.height, editedPixels);

        return that;
    }
    
    /// <summary>
    /// The four legs of one spiral lap, listed in the order SpiralTraversal runs them.
    /// </summary>
    public enum SpiralDirection
    {
        LeftToRight,

        TopToBottom,

        RightToLeft,

        BottomToTop
    }
    
    /// <summary>
    /// Returns the pixel just behind the current one in the leg's direction of travel, which was
    /// already visited on this leg, or null at the array edge. For example, RightToLeft looks at
    /// x+1.
    /// </summary>
    public static Color? SpiralPrevMainAxisNeighbor(int x, int y, SpiralDirection spiralDirection, Color[,] pixelRows)
    {
        switch (spiralDirection)
        {
            case SpiralDirection.LeftToRight:
                if (x - 1 < 0)
                    return null;
                return pixelRows[y, x - 1];
            case SpiralDirection.TopToBottom:
                if (y - 1 < 0)
                    return null;
                return pixelRows[y - 1, x];
            case SpiralDirection.RightToLeft:
                if (x + 1 >= pixelRows.GetLength(1))
                    return null;
                return pixelRows[y, x + 1];
            case SpiralDirection.BottomToTop:
                if (y + 1 >= pixelRows.GetLength(0))
                    return null;
                return pixelRows[y + 1, x];
            default:
                return null;
        }
    }

    /// <summary>
    /// Returns the neighbour on the outer side of the leg, which an earlier lap has already
    /// handled, or null at the array edge. For example, LeftToRight looks at row y-1.
    /// </summary>
    public static Color? SpiralPrevCrossAxisNeighbor(int x, int y, SpiralDirection spiralDirection, Color[,] pixelRows)
    {
        switch (spiralDirection)
        {
            case SpiralDirection.LeftToRight:
                if (y - 1 < 0)
                    return null;
                return pixelRows[y - 1, x];
            case SpiralDirection.TopToBottom:
                if (x + 1 >= pixelRows.GetLength(1))
                    return null;
                return pixelRows[y, x + 1];
            case SpiralDirection.RightToLeft:
                if (y + 1 >= pixelRows.GetLength(0))
                    return null;
                return pixelRows[y + 1, x];
            case SpiralDirection.BottomToTop:
                if (x - 1 < 0)
                    return null;
                return pixelRows[y, x - 1];
            default:
                return null;
        }
    }
    
    /// <summary>
    /// Traverse a texture pixel by pixel in a spiral fasion.
    /// </summary>
    /// <param name="that">The targetted texture.</param>
    /// <param name="funcToApply">The operation to make on each color.</param>
    public static Color[,] SpiralTraversal(this Texture2D that, Func<int, int, Color, SpiralDirection, Color[,], Color> funcToApply)
    {
        // Each result of funcToApply is written back at once, so later calls see the pixels
        // already edited.
        var pixelsRows = that.GetPixelsRows();

        var spiralRowUp = 0;
        var spiralColLeft = 0;
        
        // The top and left bounds are inclusive and these two are exclusive; each leg shrinks one
        // bound once it finishes.
        var spiralRowBottomPlusOne = pixelsRows.GetLength(0);
        var spiralColRightPlusOne = pixelsRows.GetLength(1);

        // Each pixel is visited exactly once. For example, a 2-row, 3-column array gives row 0 at
        // x 0 to 2, then (2,1) on the right leg, then row 1 at x 1 and 0. The left leg then has no
        // rows left, and the loop ends.
        while (spiralRowUp < spiralRowBottomPlusOne && spiralColLeft < spiralColRightPlusOne)
        {
            /*  | -> | -> |
                |         |
                |         |
                |         |
                |         |            */
            for (var i = spiralColLeft; i < spiralColRightPlusOne; ++i)
            {
                pixelsRows[spiralRowUp, i] = funcToApply(i, spiralRowUp, pixelsRows[spiralRowUp, i], SpiralDirection.LeftToRight, pixelsRows);
            }
            ++spiralRowUp;

            /*  | | | | |
                | | | | v
                | |     v
                | |     v
                | | <-- |         */
            for (var i = spiralRowUp; i < spiralRowBottomPlusOne; ++i)
            {
                pixelsRows[i, spiralColRightPlusOne - 1] = funcToApply(spiralColRightPlusOne - 1, i, pixelsRows[i, spiralColRightPlusOne - 1], SpiralDirection.TopToBottom, pixelsRows);
            }
            --spiralColRightPlusOne;

            /*  | | <-- | | |
                | |       | |
                | |       | |
                |           | |
                |           - |       */
            if (spiralRowUp < spiralRowBottomPlusOne)
            {
                // This leg runs only while a row remains, so a single remaining row is not walked
                // twice.
                for (var i = spiralColRightPlusOne - 1; i >= spiralColLeft; --i)
                {
                    pixelsRows[spiralRowBottomPlusOne - 1, i] = funcToApply(i, spiralRowBottomPlusOne - 1, pixelsRows[spiralRowBottomPlusOne - 1, i], SpiralDirection.RightToLeft, pixelsRows);
                }
                --spiralRowBottomPlusOne;
            }
            /*  ^ |
                | |
                | |
                | |
                | | | ^ | | |        */
            if (spiralColLeft < spiralColRightPlusOne)
            {
                // This leg runs only while a column remains, so a single remaining column is not
                // walked twice.
                for (var i = spiralRowBottomPlusOne - 1; i >= spiralRowUp; --i)
                {
                    pixelsRows[i, spiralColLeft] = funcToApply(spiralColLeft, i, pixelsRows[i, spiralColLeft], SpiralDirection.BottomToTop, pixelsRows);
                }
                ++spiralColLeft;
            }
        }

        return pixelsRows;
    }

    /// <summary>
    /// Make a pixel row double array from a texture.
    /// </summary>
    /// <param name="that">The texture to make a pixel rows from.</param>
    /// <returns></returns>
    public static Color[,] GetPixelsRows(this Texture2D that)
    {
        // The array is indexed [row, column], with rows in the order GetPixels returns them.
        var pixelsRows = new Color[that.height, that.width];
        var pixels = that.GetPixels();
        for (int i = 0; i < pixels.Length; i++)
        {
            var currentX = i % that.width;
            var currentY = i / that.width;
            pixelsRows[currentY, currentX] = pixels[i];
        }

        return pixelsRows;
    }

    /// <summary>
    /// Flatten a double array into an enumerable.
    /// </summary>
    /// <param name="pixelsRows">The pixel rows to flatten.</param>
    /// <returns></returns>
    public static Color[] FlattenPixelsRows(Color[,] pixelsRows)
    {
        // Rows are flattened in order, which is the inverse of GetPixelsRows, so SetPixels over
        // the whole texture restores the original layout.
        var pixels = new List<Color>();
        for (int y = 0; y < pixelsRows.GetLength(0); y++)
        {
            for(int x = 0; x < pixelsRows.GetLength(1); x++)
            {
                pixels.Add(pixelsRows[y, x]);
            }
        }

        return pixels.ToArray();
    }
}
