using System;

/// <summary>Measures text set in a bitmap font: advances, ink extents and line metrics.</summary>
internal static class TextMeasure
{
    public static int CharWidth(ICharClassifier font, char character)
    {
        GlyphShadow glyph = font.GetGlyph(character);
        return glyph == null ? 0 : glyph.Advance;
    }

    public static int MaxCharWidth(ICharClassifier font) => font.MaxAdvance;

    public static int LineHeight(ICharClassifier font) => font.LineHeight2;

    public static int Leading(ICharClassifier font) => font.Leading;

    /// <summary>The height a line takes including the leading below it.</summary>
    public static int MeasureLineHeight(ICharClassifier font) => font.LineHeight2 + font.Leading;

    public static int GetHeight(ICharClassifier font) => font.LineHeight2;

    /// <summary>The top of a line to its baseline: the leading above the text plus the ascent.</summary>
    public static int MeasureBaseline(ICharClassifier font) => font.Leading + font.Ascent2;

    public static int Measure(ICharClassifier font) => font.Leading;

    /// <summary>The pen advance over text[start, end); end -1 means the end of the text.</summary>
    public static int MeasureAdvance(ICharClassifier font, string text, int start, int end)
    {
        if (text == null)
        {
            return 0;
        }
        if (end < 0 || end > text.Length)
        {
            end = text.Length;
        }
        int width = 0;
        for (int i = MathUtil.Max(0, start); i < end; i++)
        {
            width += CharWidth(font, text[i]);
            if (i + 1 < end)
            {
                width += font.GetAdvance(text[i], text[i + 1]);
            }
        }
        return width;
    }

    /// <summary>The leftmost and rightmost ink column of text[start, end), relative to the pen start.</summary>
    public static Point MeasureGlyph(ICharClassifier font, string text, int start, int end)
    {
        if (text == null)
        {
            return new Point(0, 0);
        }
        if (end < 0 || end > text.Length)
        {
            end = text.Length;
        }
        int pen = 0;
        int left = int.MaxValue;
        int right = int.MinValue;
        for (int i = MathUtil.Max(0, start); i < end; i++)
        {
            GlyphShadow glyph = font.GetGlyph(text[i]);
            if (glyph != null && glyph.Font.Width > 0)
            {
                left = MathUtil.Min(left, pen + glyph.Spacing.X);
                right = MathUtil.Max(right, pen + glyph.Spacing.X + glyph.Font.Width);
            }
            pen += glyph == null ? 0 : glyph.Advance;
            if (i + 1 < end)
            {
                pen += font.GetAdvance(text[i], text[i + 1]);
            }
        }
        return left > right ? new Point(0, 0) : new Point(left, right);
    }

    public static int MeasureWidth(ICharClassifier font, string text, int start, int end) => MeasureAdvance(font, text, start, end);

    public static int Measure(ICharClassifier font, string text) => MeasureAdvance(font, text, 0, -1);

    /// <summary>The advance of text[start, end) and the font's line height.</summary>
    public static Size2 Measure(ICharClassifier font, string text, int start, int end)
    {
        return new Size2(MeasureAdvance(font, text, start, end), font.LineHeight2);
    }

    public static Size2 MeasureString(ICharClassifier font, string text, int start, int end) => Measure(font, text, start, end);

    public static TextRun CreateRun(ICharClassifier font, string text, int start, int end)
    {
        return new TextRun(font, text, start, end);
    }
}
