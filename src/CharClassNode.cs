/// <summary>
/// Matches one character of a set (outside it when inverse); written as [abc].
/// </summary>
internal class CharClassNode : PatternNode
{
    protected readonly ISequence<char> chars;
    protected readonly bool ignoreCase;
    protected readonly bool inverse;

    public override Precedence Precedence => Precedence.Atom;
    public override bool Capture => true;

    public override bool Equals(GrammarRule other)
    {
        if (ReferenceEquals(other, this)) return true;
        if (!(other is CharClassNode x) || x.GetType() != GetType() || x.ignoreCase != ignoreCase || x.inverse != inverse || x.chars.Length != chars.Length) return false;
        foreach (char c in chars)
        {
            if (!x.chars.Contains(c)) return false;
        }
        return true;
    }

    public override bool StartsWith(char c)
    {
        bool found = chars.Contains(c) || ignoreCase && (chars.Contains(char.ToUpperInvariant(c)) || chars.Contains(char.ToLowerInvariant(c)));
        return found != inverse;
    }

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
        bool open = !inverse;
        s.Append(open ? '[' : ']', 1);
        foreach (char c in chars)
        {
            s.Append(Grammar.EscapeChar(c, false, true));
        }
        s.Append(open ? ']' : '[', 1);
    }

    internal CharClassNode(ISequence<char> chars, bool ignoreCase, bool inverse)
    {
        this.chars = chars;
        this.ignoreCase = ignoreCase;
        this.inverse = inverse;
    }
}
