/// <summary>
/// Skips the implicit "#" rule on the right side of a rule.
/// </summary>
internal sealed class IgnoredNode : TrimNode
{
    internal IgnoredNode(GrammarRule rule) : base(rule, false, true)
    {
    }
}
