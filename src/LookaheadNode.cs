/// <summary>
/// Matches one character where the rule does not match; written as ~x.
/// </summary>
internal sealed class LookaheadNode : PatternNode
{
    private readonly GrammarRule rule;

    public override Precedence Precedence => Precedence.Atom;
    public override bool Capture => true;

    public override bool FindStart(GrammarSymbol symbol, IMutableList<GrammarSymbol> breadcrumb)
        => rule.FindStart(symbol, breadcrumb);

    public override void CollectNames(ObjectIndex2<GrammarRule> rules, ObjectIndex2<string> names)
        => rule.CollectNames(rules, names);

    public override void CollectTerminals(IMatchTest<GrammarSymbol> terminals, bool deep = true)
        => rule.CollectTerminals(terminals, true);

    public override bool Equals(GrammarRule other)
        => ReferenceEquals(other, this) || other is LookaheadNode x && x.rule.Equals(rule);

    public override bool StartsWith(char c) => !rule.StartsWith(c);

    protected override bool TryMatch(ParserContext context)
    {
        if (context.AtEnd)
        {
            return false;
        }
        context.Begin(false);
        bool matched = rule.Match(context, true);
        context.Rollback();
        if (matched)
        {
            return false;
        }
        context.Advance(1);
        return true;
    }

    protected override RuleAnalysis ComputeAnalysis(IMutableList<GrammarRule> breadcrumb)
        => rule.Analyze(breadcrumb);

    protected override void WriteTo(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
    {
        s.Append('~', 1);
        rule.WriteWithPrecedence(s, flags, Precedence.Atom);
    }

    internal LookaheadNode(GrammarRule rule)
    {
        this.rule = rule;
    }
}
