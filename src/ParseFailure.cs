/// <summary>
/// A parse error or warning: where in the source it happened and what went wrong. Locate, Raise and
/// WithContext turn it into a <see cref="ParseException"/> naming the parsing method and the line.
/// </summary>
internal partial class ParseFailure : Diagnostic2
{
    public readonly Point Position;
    public readonly string Message;
    public readonly bool IsWarning;

    public ParseFailure(Point position, string message, bool isWarning)
    {
        Position = position;
        Message = message;
        IsWarning = isWarning;
    }

    private static string Describe(NameSyntax node, string text, string detail) =>
        detail == null ? text + " '" + node.Kind + "'" : text + " '" + node.Kind + "' (" + detail + ")";

    /// <summary>A node the parser should have handled but did not (a fault of the parser).</summary>
    public static ParseFailure BugFound(NameSyntax node, string detail) => new ParseFailure(node.Range, Describe(node, "Unhandled syntax node", detail), false);

    public static ParseFailure InvalidNode(NameSyntax node, string detail = null) => new ParseFailure(node.Range, Describe(node, "Invalid syntax node", detail), false);

    public static ParseFailure UnexpectedNode(NameSyntax node, string expected) => new ParseFailure(node.Range, Describe(node, "Unexpected syntax node", expected == null ? null : "expected " + expected), false);

    public static ParseFailure UnexpectedElement(NameSyntax node, string expected) => new ParseFailure(node.Range, Describe(node, "Unexpected element", expected == null ? null : "expected " + expected), false);

    public static ParseFailure UnexpectedToken(NameSyntax node, string expected) => new ParseFailure(node.Range, Describe(node, "Unexpected token", expected == null ? null : "expected " + expected), false);

    /// <summary>The exception for this failure, found by <paramref name="method"/> in <paramref name="source"/> ("method: message at line:column").</summary>
    public ParseException Locate(string method, SourceText source)
    {
        string where = "";
        if (source != null)
        {
            int line, column;
            source.GetPosition(Position.Start, out line, out column);
            where = " at " + (line + 1) + ":" + (column + 1);
        }
        return new ParseException(this, method + ": " + Message + where);
    }

    public ParseException Raise(string method, SourceText source) => Locate(method, source);

    public ParseException WithContext(string method, SourceText source) => Locate(method, source);

    public override string ToString() => (IsWarning ? "Warning: " : "Error: ") + Message + " " + Position;
}
