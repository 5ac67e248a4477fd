/// <summary>
/// A named rule whose definition can be bound after it is first referenced.
/// </summary>
internal abstract class RuleReference : GrammarSymbol
{
    public abstract Grammar Owner { get; }
    public abstract void Bind(GrammarRule expression, GrammarRuleFlags flags);
}
