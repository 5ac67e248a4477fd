/// <summary>
/// Returns the text between start and end by wrapping them in a Point.
/// </summary>
internal static class TextRangeExtensions {
    [HotPath]
    public static string GetTextRange(this SourceText text, int start, int end) {
        return text.GetText(Point.Create(start, end));
    }
}
