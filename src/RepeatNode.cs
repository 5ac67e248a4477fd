/// <summary>
/// Matches an item between min and max times, as often as it can; written as x?, x*, x+ or
/// x[min..max].
/// </summary>
internal sealed class RepeatNode : PatternNode
{
    private readonly GrammarRule item;
    private readonly int min;
    private readonly int max;

    public override Precedence Precedence => Precedence.Atom;
    public override bool CanMatchEmpty => min == 0 || item.MatchesEmpty;

    /// <summary>
    /// Builds the sequence here, so that PatternNode.Sequence, which hands repeats over to this
    /// method, does not call back.
    /// </summary>
    public override GrammarRule Sequence(GrammarRule next, bool prepend = false)
    {
        if (next is SequenceNode)
            return next.Sequence(this, !prepend);
        return new SequenceNode(prepend ? new[] { next, this } : new GrammarRule[] { this, next });
    }

    public override bool FindStart(GrammarSymbol symbol, IMutableList<GrammarSymbol> breadcrumb)
        => item.FindStart(symbol, breadcrumb);

    public override void CollectNames(ObjectIndex2<GrammarRule> rules, ObjectIndex2<string> names)
        => item.CollectNames(rules, names);

    public override void CollectTerminals(IMatchTest<GrammarSymbol> terminals, bool deep = true)
        => item.CollectTerminals(terminals, true);

    public override bool Equals(GrammarRule other)
        => ReferenceEquals(other, this) || other is RepeatNode x && x.min == min && x.max == max && x.item.Equals(item);

    public override bool StartsWith(char c) => item.StartsWith(c);

    public override GrammarRule FirstSet()
    {
        GrammarRule first = item.FirstSet();
        return first == null ? null : first.Repeat(min, max);
    }

    /// <summary>
    /// Each round is its own transaction, and a round that consumes nothing ends the loop. Too
    /// few rounds undo them all.
    /// </summary>
    protected override bool TryMatch(ParserContext context)
    {
        context.Begin(false);
        int n = 0;
        while (n < max)
        {
            context.Begin(false);
            if (!item.Match(context, false))
            {
                context.Rollback();
                break;
            }
            context.Commit();
            n++;
        }
        if (n < min)
        {
            context.Rollback();
            return false;
        }
        context.Commit();
        return true;
    }

    protected override RuleAnalysis ComputeAnalysis(IMutableList<GrammarRule> breadcrumb)
        => item.Analyze(breadcrumb);

    protected override void WriteTo(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
    {
        item.WriteWithPrecedence(s, flags, Precedence.Atom);
        if (min == 0 && max == 1) s.Append('?', 1);
        else if (min == 0 && max == int.MaxValue) s.Append('*', 1);
        else if (min == 1 && max == int.MaxValue) s.Append('+', 1);
        else if (min == max) s.Append("[" + min + "]");
        else s.Append("[" + min + ".." + max + "]");
    }

    internal RepeatNode(GrammarRule item, int min, int max)
    {
        this.item = item;
        this.min = min;
        this.max = max;
    }
}
