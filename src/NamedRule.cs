/// <summary>
/// A grammar symbol whose rule flags can be changed while its grammar is built.
/// </summary>
internal interface NamedRule
{
    GrammarRuleFlags Flags { get; set; }
}
