/// <summary>
/// Skips the implicit "#" rule on both sides of a rule.
/// </summary>
internal sealed class TaggedNode : TrimNode
{
    internal TaggedNode(GrammarRule rule) : base(rule, true, true)
    {
    }
}
