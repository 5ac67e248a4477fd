/// <summary>
/// Options set on a rule through GrammarBuilder.AddOption; the flags are added to the rule when
/// the grammar is sealed.
/// </summary>
internal sealed class RuleInfo
{
    public readonly RuleFlags2 Flags;

    internal RuleInfo(RuleFlags2 flags)
    {
        Flags = flags;
    }
}
