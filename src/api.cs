/// <summary>
/// A template filled into an existing builder rather than a buffer of its own.
/// </summary>
internal sealed class api : TextBuilder
{
    internal api(string source, TextBuilder2 buffer) : base(source, buffer)
    {
    }
}
