internal sealed partial class ParseResult {
    public readonly NameSyntax root;
    public readonly int errorPosition;
    public readonly long startOffset;
    public readonly long endOffset;
    public readonly ConfigState status;

    /// <summary>
    /// The argument order is endOffset before startOffset, the reverse of the fields. Parse passes
    /// ParserContext.errorCount as errorPosition, and a null root on failure.
    /// </summary>
    internal ParseResult(long endOffset, long startOffset, int errorPosition, NameSyntax root, ConfigState status) {
        this.endOffset = endOffset;
        this.startOffset = startOffset;
        this.errorPosition = errorPosition;
        this.root = root;
        this.status = status;
    }
}
