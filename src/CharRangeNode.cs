/// <summary>
/// Matches one character between first and last, inclusive; written as 'a' or 'a'..'z'.
/// </summary>
internal sealed class CharRangeNode : PatternNode
{
    private readonly char first;
    private readonly char last;

    public override Precedence Precedence => Precedence.Atom;
    public override bool Capture => true;

    public override bool Equals(GrammarRule other)
        => other is CharRangeNode x && x.first == first && x.last == last;

    public override bool StartsWith(char c) => c >= first && c <= last;

    public override GrammarRule FirstSet() => this;

    protected override bool TryMatch(ParserContext context)
    {
        if (context.AtEnd || !StartsWith(context.PeekChar(0)))
        {
            return false;
        }
        context.Advance(1);
        return true;
    }

    protected override void WriteTo(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
    {
        s.Append("'" + Grammar.EscapeChar(first, true, false) + "'");
        if (last != first)
        {
            s.Append("..'" + Grammar.EscapeChar(last, true, false) + "'");
        }
    }

    internal CharRangeNode(char first, char last)
    {
        this.first = first;
        this.last = last;
    }
}
