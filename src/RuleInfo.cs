/// <summary>
/// Options set on a rule through GrammarBuilder.AddOption; the flags are added to the rule when
/// the grammar is sealed.
/// </summary>
internal sealed class RuleInfo
{
    public readonly GrammarRuleFlags Flags;

    internal RuleInfo(GrammarRuleFlags flags)
    {
        Flags = flags;
    }
}
