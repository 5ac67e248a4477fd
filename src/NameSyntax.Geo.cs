/// <summary>
/// The NameSyntax calls of the WKT reader: an "OBJ" node holds its keyword and then its arguments
/// as children, and the Expect checks throw a located <see cref="ParseException"/>.
/// </summary>
internal partial class NameSyntax : ExpressionNode
{
    /// <summary>The number of children, the keyword included.</summary>
    public int Count => children.Count;

    public NameSyntax Keyword => children.Count > 0 ? children[0] : null;

    public NameSyntax FirstArgument => children.Count > 1 ? children[1] : null;

    public NameSyntax SecondArgument => children.Count > 2 ? children[2] : null;

    /// <summary>The last child, or null when there is none.</summary>
    public NameSyntax LastToken => children.Count > 0 ? children[children.Count - 1] : null;

    public int Start => Range.Start;

    public int End => Range.End;

    public void ExpectKind(SourceText source, string kind)
    {
        if (Kind != kind)
        {
            throw ParseFailure.UnexpectedNode(this, kind).Locate("NameSyntax.ExpectKind", source);
        }
    }

    /// <summary>A <paramref name="maximum"/> of 0 sets no upper limit.</summary>
    public void ExpectArgumentCount(SourceText source, int minimum, int maximum)
    {
        if (children.Count < minimum || maximum > 0 && children.Count > maximum)
        {
            throw ParseFailure.InvalidNode(this, "wrong number of arguments").Locate("NameSyntax.ExpectArgumentCount", source);
        }
    }

    public void ExpectText(SourceText source, string text)
    {
        if (GetText(source) != text)
        {
            throw ParseFailure.UnexpectedToken(this, text).Locate("NameSyntax.ExpectText", source);
        }
    }
}
