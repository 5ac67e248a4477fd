/// <summary>Row metrics of the choice lists: the check box of a row is as tall as the font's line.</summary>
internal static class ChoiceRowMetrics
{
    /// <summary>The height of one choice row: the font's line height plus its leading.</summary>
    public static int RowHeight(FontHandle font) => TextMeasure.MeasureLineHeight(font);

    /// <summary>The larger of two row heights.</summary>
    public static int MaxRowHeight(int first, int second) => MathUtil.Max(first, second);
}
