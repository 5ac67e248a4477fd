internal sealed partial class ParseResult
{
    /// <summary>
    /// Throws the parse errors when the parse failed.
    /// </summary>
    public void ThrowOnError()
    {
        if (!status.IsSuccess)
        {
            throw status.ToException("ParserExtensions.Parse", "Parse error");
        }
    }
}
