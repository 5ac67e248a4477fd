internal partial struct TextSpan
{
    /// <summary>A span that marks <paramref name="text"/> (an error message) at <paramref name="position"/>.</summary>
    public static TextSpan Error(string text, Point position) => new TextSpan(position, text ?? "");

    /// <summary>True for a span made by <see cref="Error"/>; the empty span is no error.</summary>
    public bool IsError => Text != null;

    public bool IsValid => Text == null;
}
