/// <summary>Small placement sums of widget layout.</summary>
internal static class LayoutMath
{
    /// <summary>The start that centres an item of the given size in the extent; e.g. 10 in 30 starts at 10.</summary>
    public static int Center(int extent, int size)
    {
        return (extent - size) / 2;
    }

    /// <summary>The height of one line of the font.</summary>
    public static int LineHeight(FontHandle font)
    {
        return TextMeasure.MeasureLineHeight(font);
    }
}
