/// <summary>
/// Matches a fixed text, with or without regard to case; written as 'text' or @'text'.
/// </summary>
internal sealed class TextRuleNode : PatternNode
{
    private readonly string text;
    private readonly bool caseSensitive;

    public override Precedence Precedence => Precedence.Atom;
    public override bool CanMatchEmpty => text.Length == 0;
    public override bool Capture => true;

    public override bool Equals(GrammarRule other)
        => other is TextRuleNode x && x.text == text && x.caseSensitive == caseSensitive;

    public override bool StartsWith(char c)
        => text.Length > 0 && Same(text[0], c);

    public override GrammarRule FirstSet() => this;

    protected override bool TryMatch(ParserContext context)
    {
        if (context.Remaining < text.Length)
        {
            return false;
        }
        for (int i = 0; i < text.Length; i++)
        {
            if (!Same(text[i], context.PeekChar(i)))
            {
                return false;
            }
        }
        context.Advance(text.Length);
        return true;
    }

    protected override void WriteTo(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
    {
        if (!caseSensitive)
        {
            s.Append('@', 1);
        }
        s.Append('\'', 1);
        foreach (char c in text)
        {
            s.Append(Grammar.EscapeChar(c, true, false));
        }
        s.Append('\'', 1);
    }

    private bool Same(char a, char b)
        => a == b || !caseSensitive && char.ToUpperInvariant(a) == char.ToUpperInvariant(b);

    internal TextRuleNode(string text, bool caseSensitive)
    {
        this.text = text ?? "";
        this.caseSensitive = caseSensitive;
    }
}
