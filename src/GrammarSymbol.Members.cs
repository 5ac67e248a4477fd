/// <summary>
/// A symbol is a named rule of a grammar (see RuleReferenceNode), so it matches like any other
/// rule node.
/// </summary>
internal abstract partial class GrammarSymbol : PatternNode
{
    public abstract string Name { get; }
    public string RuleName => Name;
    /// <summary>The definition of the rule; null while it is referenced but not yet defined.</summary>
    public abstract GrammarRule Expression { get; }
    public abstract GrammarRule ParentRule { get; }
    public abstract Grammar ParentGrammar { get; }
    public abstract GrammarRuleFlags RuleFlags { get; }
    public abstract RuleType NodeType { get; }
    public abstract bool HasNode { get; }
}
