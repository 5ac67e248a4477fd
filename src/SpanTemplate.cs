/// <summary>
/// A template filled into an existing builder rather than a buffer of its own.
/// </summary>
internal sealed class SpanTemplate : TextBuilder
{
    internal SpanTemplate(string source, CharArrayBuilder buffer) : base(source, buffer)
    {
    }
}
