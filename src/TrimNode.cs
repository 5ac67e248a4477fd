/// <summary>
/// Skips the grammar's implicit "#" rule (blanks by default) before and/or after a rule; written
/// as #x, x# or #x#.
/// </summary>
internal abstract class TrimNode : PatternNode
{
    private readonly GrammarRule rule;
    private readonly bool before;
    private readonly bool after;

    public override Precedence Precedence => Precedence.Atom;
    public override bool CanMatchEmpty => rule.MatchesEmpty;

    public override bool FindStart(GrammarSymbol symbol, IMutableList<GrammarSymbol> breadcrumb)
        => rule.FindStart(symbol, breadcrumb);

    public override void CollectNames(ObjectIndex2<GrammarRule> rules, ObjectIndex2<string> names)
        => rule.CollectNames(rules, names);

    public override void CollectTerminals(IMatchTest<GrammarSymbol> terminals, bool deep = true)
        => rule.CollectTerminals(terminals, true);

    public override bool Equals(GrammarRule other)
        => ReferenceEquals(other, this) || other is TrimNode x && x.GetType() == GetType() && x.rule.Equals(rule);

    public override bool StartsWith(char c) => rule.StartsWith(c);

    public override GrammarRule FirstSet() => rule.FirstSet();

    protected override bool TryMatch(ParserContext context)
    {
        context.Begin(false);
        if (before) Skip(context);
        if (!rule.Match(context, true))
        {
            context.Rollback();
            return false;
        }
        if (after) Skip(context);
        context.Commit();
        return true;
    }

    protected override RuleAnalysis ComputeAnalysis(IMutableList<GrammarRule> breadcrumb)
        => rule.Analyze(breadcrumb);

    protected override void WriteTo(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
    {
        if (before) s.Append('#', 1);
        rule.WriteWithPrecedence(s, flags, Precedence.Atom);
        if (after) s.Append('#', 1);
    }

    private static void Skip(ParserContext context)
    {
        while (context.IsRuleAtEnd())
        {
        }
    }

    protected TrimNode(GrammarRule rule, bool before, bool after)
    {
        this.rule = rule;
        this.before = before;
        this.after = after;
    }
}
