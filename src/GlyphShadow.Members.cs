using System;

/// <summary>
/// Ink profiles of a glyph for automatic kerning: per bitmap row, the left and right edge of the ink
/// in pen coordinates (glyphCoords and glyphWidth), with the rows thickened by the tracking value.
/// </summary>
internal sealed partial class GlyphShadow
{
    /// <summary>The brightness at <paramref name="column"/>, <paramref name="row"/> of the glyph (255, no ink, outside it).</summary>
    [HotPath]
    private int Sample(int column, int row)
    {
        int width = Font.Width;
        if (column < 0 || row < 0 || column >= width || row >= Font.Height)
            return 255;
        return (byte)sample_samples[row * width + column];
    }

    /// <summary>Builds the ink profiles, each row thickened by <paramref name="tracking"/> rows above and below.</summary>
    internal void ApplyTracking(int tracking)
    {
        int width = Font.Width;
        int height = Font.Height;
        int radius = Math.Max(0, tracking);
        glyphCoords = new float[height];
        glyphWidth = new float[height];
        for (int row = 0; row < height; row++)
        {
            float left = float.PositiveInfinity;
            float right = float.NegativeInfinity;
            for (int column = 0; column < width; column++)
            {
                int v = Sample(column, row, radius);
                if (v >= 255)
                    continue;
                // A partly covered pixel moves the edge by its share of ink.
                float ink = (255 - v) / 255f;
                left = Math.Min(left, Spacing.X + column + 1 - ink);
                right = Math.Max(right, Spacing.X + column + ink);
            }
            glyphCoords[row] = left;
            glyphWidth[row] = right;
        }
    }

    /// <summary>
    /// The extra advance that keeps the ink of <paramref name="right"/>, drawn after this glyph, at
    /// least <paramref name="tracking"/> pixels from this glyph's ink (0 when they never come closer).
    /// </summary>
    internal int GetKerning(GlyphShadow right, int tracking)
    {
        if (glyphWidth == null || right.glyphCoords == null)
            return 0;
        float gap = float.PositiveInfinity;
        for (int row = 0; row < glyphWidth.Length; row++)
        {
            // Rows are matched by their height on the line.
            int other = row + Spacing.Y - right.Spacing.Y;
            if (other < 0 || other >= right.glyphCoords.Length)
                continue;
            float left = glyphWidth[row];
            float start = right.glyphCoords[other];
            if (float.IsInfinity(left) || float.IsInfinity(start))
                continue;
            gap = Math.Min(gap, Advance + start - left);
        }
        if (float.IsInfinity(gap))
            return 0;
        return Math.Max(0, (int)Math.Ceiling(tracking - gap));
    }

    /// <summary>A copy with another advance and the same ink.</summary>
    internal GlyphShadow WithAdvance(int advance)
    {
        GlyphShadow copy = new GlyphShadow(Font, Character, Spacing, advance, sample_samples);
        copy.glyphCoords = glyphCoords;
        copy.glyphWidth = glyphWidth;
        return copy;
    }
}
