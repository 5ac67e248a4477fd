/// <summary>
/// Skips the implicit "#" rule on the left side of a rule.
/// </summary>
internal sealed class UntaggedNode : TrimNode
{
    internal UntaggedNode(GrammarRule rule) : base(rule, true, false)
    {
    }
}
