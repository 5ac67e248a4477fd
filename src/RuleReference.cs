/// <summary>
/// A named rule whose definition can be bound after it is first referenced.
/// </summary>
internal interface RuleReference : NamedRule
{
    Grammar Owner { get; }
    void Bind(GrammarRule expression, RuleFlags2 flags);
}
