/// <summary>
/// A named rule of a grammar. It may be created before its definition is bound, so rules can
/// refer to each other; matching it enters the symbol in the parser context.
/// </summary>
internal sealed class RuleReferenceNode : RuleReference, NamedRule
{
    private GrammarRule expression;
    private readonly string name;
    private Grammar grammar;
    private GrammarRuleFlags flags;
    // Guards the walks that follow references against cycles between rules.
    private bool visiting;

    public override string Name => name;
    public override GrammarRule Expression => expression;
    public override GrammarRule ParentRule => expression;
    public override Grammar ParentGrammar => grammar;
    public override Grammar Owner => grammar;
    public override GrammarRuleFlags RuleFlags => flags;

    public GrammarRuleFlags Flags
    {
        get { return flags; }
        set { flags = value; }
    }

    /// <summary>
    /// Atomic rules are reported in place of what failed inside them; all but transparent rules
    /// name the context of a failure.
    /// </summary>
    public override RuleType NodeType
    {
        get
        {
            if ((flags & GrammarRuleFlags.Atomic) != 0) return RuleType.TopLevel;
            return (flags & GrammarRuleFlags.Transparent) != 0 ? RuleType.None : RuleType.Add;
        }
    }

    /// <summary>
    /// Non-terminal rules are tracked per input position, which stops left recursion.
    /// </summary>
    public override bool HasNode => (flags & GrammarRuleFlags.Terminal) == 0;

    public override Precedence Precedence => Precedence.Atom;

    public override bool CanMatchEmpty => Follow(() => expression.MatchesEmpty, false);

    public override void Bind(GrammarRule expression, GrammarRuleFlags flags)
    {
        this.expression = expression;
        this.flags = flags;
        if (expression == null)
        {
            grammar = null;
        }
    }

    public override bool Equals(GrammarRule other) => ReferenceEquals(other, this);

    /// <summary>
    /// True when the symbol is this rule or starts the rules this one starts with.
    /// </summary>
    public override bool FindStart(GrammarSymbol symbol, IMutableList<GrammarSymbol> breadcrumb)
    {
        if (ReferenceEquals(symbol, this))
        {
            return true;
        }
        if (breadcrumb.Contains(this) || expression == null)
        {
            return false;
        }
        breadcrumb.Add(this);
        bool found = expression.FindStart(symbol, breadcrumb);
        breadcrumb.Remove(this);
        return found;
    }

    /// <summary>
    /// Called on the rule itself (deep false) it collects the rules its definition refers to;
    /// met inside a definition it adds only itself.
    /// </summary>
    public override void CollectTerminals(IMatchTest<GrammarSymbol> terminals, bool deep = true)
    {
        if (deep)
        {
            terminals.Add(this);
        }
        else if (expression != null)
        {
            expression.CollectTerminals(terminals, true);
        }
    }

    public override bool StartsWith(char c) => Follow(() => expression.StartsWith(c), false);

    public override GrammarRule FirstSet() => this;

    protected override bool TryMatch(ParserContext context)
    {
        if (expression == null)
        {
            return false;
        }
        bool matched = context.EnterSymbol(this) && expression.Match(context, true);
        context.ExitSymbol();
        return matched;
    }

    protected override RuleAnalysis ComputeAnalysis(IMutableList<GrammarRule> breadcrumb)
        => expression == null ? RuleAnalysis.None : expression.Analyze(breadcrumb);

    protected override void WriteTo(CharArrayBuilder s, FormatFlags flags, Precedence precedence = Precedence.None)
    {
        s.Append(name);
    }

    private bool Follow(System.Func<bool> walk, bool onCycle)
    {
        if (visiting || expression == null)
        {
            return onCycle;
        }
        visiting = true;
        try
        {
            return walk();
        }
        finally
        {
            visiting = false;
        }
    }

    internal RuleReferenceNode(GrammarRule expression, string name, Grammar grammar, GrammarRuleFlags flags)
    {
        this.expression = expression;
        this.name = name;
        this.grammar = grammar;
        this.flags = flags;
    }
}
