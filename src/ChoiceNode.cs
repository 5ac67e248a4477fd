/// <summary>
/// Ordered choice: the first alternative that matches wins; written as a | b.
/// </summary>
internal sealed class ChoiceNode : PatternNode
{
    private readonly GrammarRule[] alternatives;

    public override Precedence Precedence => Precedence.Choice;

    public override bool CanMatchEmpty
    {
        get
        {
            foreach (var i in alternatives)
            {
                if (i.MatchesEmpty) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Another choice is merged into this one, and an alternative already present is not added
    /// again.
    /// </summary>
    public override GrammarRule Or(GrammarRule other, bool prepend = false)
    {
        GrammarRule[] added = other is ChoiceNode choice ? choice.alternatives : new[] { other };
        var list = new System.Collections.Generic.List<GrammarRule>(alternatives);
        int at = prepend ? 0 : list.Count;
        foreach (var item in added)
        {
            if (!list.Exists(x => x.Equals(item))) list.Insert(at++, item);
        }
        return list.Count == alternatives.Length ? this : new ChoiceNode(list.ToArray());
    }

    public override bool FindStart(GrammarSymbol symbol, IMutableList<GrammarSymbol> breadcrumb)
    {
        foreach (var i in alternatives)
        {
            if (i.FindStart(symbol, breadcrumb)) return true;
        }
        return false;
    }

    public override void CollectNames(ObjectIndex2<GrammarRule> rules, ObjectIndex2<string> names)
    {
        foreach (var i in alternatives) i.CollectNames(rules, names);
    }

    public override void CollectTerminals(IMatchTest<GrammarSymbol> terminals, bool deep = true)
    {
        foreach (var i in alternatives) i.CollectTerminals(terminals, true);
    }

    public override bool Equals(GrammarRule other)
    {
        if (ReferenceEquals(other, this)) return true;
        if (!(other is ChoiceNode x) || x.alternatives.Length != alternatives.Length) return false;
        for (int i = 0; i < alternatives.Length; i++)
        {
            if (!alternatives[i].Equals(x.alternatives[i])) return false;
        }
        return true;
    }

    public override bool StartsWith(char c)
    {
        foreach (var i in alternatives)
        {
            if (i.StartsWith(c)) return true;
        }
        return false;
    }

    /// <summary>
    /// The choice of the alternatives' first sets; null when any alternative has none.
    /// </summary>
    public override GrammarRule FirstSet()
    {
        GrammarRule ret = null;
        foreach (var i in alternatives)
        {
            GrammarRule first = i.FirstSet();
            if (first == null) return null;
            ret = ret == null ? first : ret.Or(first, false);
        }
        return ret;
    }

    protected override bool TryMatch(ParserContext context)
    {
        foreach (var i in alternatives)
        {
            if (i.Match(context, true)) return true;
        }
        return false;
    }

    protected override RuleAnalysis ComputeAnalysis(IMutableList<GrammarRule> breadcrumb)
    {
        RuleAnalysis ret = RuleAnalysis.None;
        foreach (var i in alternatives) ret = ret.Merge(i.Analyze(breadcrumb));
        return ret;
    }

    protected override void WriteTo(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
    {
        for (int i = 0; i < alternatives.Length; i++)
        {
            if (i > 0) s.Append(" | ");
            alternatives[i].WriteWithPrecedence(s, flags, Precedence.Sequence);
        }
    }

    internal ChoiceNode(GrammarRule[] alternatives)
    {
        this.alternatives = alternatives;
    }
}
