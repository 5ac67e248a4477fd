/// <summary>
/// A peek: succeeds when the rule matches (or, when not greedy, when it fails) and consumes
/// nothing; written as &lt;x&gt; or &gt;x&lt;.
/// </summary>
internal sealed class GreedyNode : PatternNode
{
    private readonly GrammarRule rule;
    private readonly bool greedy;

    public override Precedence Precedence => Precedence.Atom;
    public override bool CanMatchEmpty => true;

    public override bool FindStart(GrammarSymbol symbol, IMutableList<GrammarSymbol> breadcrumb)
        => rule.FindStart(symbol, breadcrumb);

    public override void CollectNames(ObjectIndex2<GrammarRule> rules, ObjectIndex2<string> names)
        => rule.CollectNames(rules, names);

    public override void CollectTerminals(IMatchTest<GrammarSymbol> terminals, bool deep = true)
        => rule.CollectTerminals(terminals, true);

    public override bool Equals(GrammarRule other)
        => ReferenceEquals(other, this) || other is GreedyNode x && x.greedy == greedy && x.rule.Equals(rule);

    protected override bool TryMatch(ParserContext context)
    {
        context.Begin(false);
        bool matched = rule.Match(context, true);
        context.Rollback();
        return matched == greedy;
    }

    protected override RuleAnalysis ComputeAnalysis(IMutableList<GrammarRule> breadcrumb)
        => rule.Analyze(breadcrumb);

    protected override void WriteTo(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
    {
        s.Append(greedy ? '<' : '>', 1);
        rule.WriteWithPrecedence(s, flags, Precedence.None);
        s.Append(greedy ? '>' : '<', 1);
    }

    internal GreedyNode(GrammarRule rule, bool greedy)
    {
        this.rule = rule;
        this.greedy = greedy;
    }
}
