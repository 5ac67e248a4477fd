/*
 * A measured line of text: it copies the font's run width, offset and step, and measures the glyph
 * position and advance from start to end through TextMeasure.
 */
using System.Runtime.CompilerServices;

[TestHook]
[Flag]
[Inline]
internal partial struct TextRun
{
    public readonly int Width;
    public readonly int Offset;
    public readonly int Step;
    public readonly Point Glyph;
    public readonly int Advance;

    public int Extent
    {
        get
        {
            // For example, Width 10, Offset 2 and Step 6 give max(8, 6) = 8, minus Indent.
            return MathUtil.Max(this.Width - this.Offset, this.Step) - this.Indent;
        }
    }

    internal TextRun(ICharClassifier font, string text, int start, int end)
    {
        this.Width = font.RunWidth;
        this.Offset = font.RunOffset;
        this.Step = font.RunStep;
        this.Glyph = TextMeasure.MeasureGlyph(font, text, start, end);
        this.Advance = TextMeasure.MeasureAdvance(font, text, start, end);
    }
}
