internal partial class ParseFailure
{
    /// <summary>A failure at the source range of <paramref name="node"/>.</summary>
    public ParseFailure(ExpressionNode node, string message, bool isWarning) : this(node.Location, message, isWarning)
    {
    }
}
