internal static partial class ExpressionHelper
{
    /// <summary>
    /// True when each given node is absent or pure; every node is asked (non-short-circuit &amp;).
    /// </summary>
    public static bool AllPure(DomItem a, DomItem b = null, DomItem c = null)
    {
        return (a == null || a.Pure) & (b == null || b.Pure) & (c == null || c.Pure);
    }

    /// <summary>
    /// True when each given node is absent or simple.
    /// </summary>
    public static bool AllSimple(DomItem a, DomItem b = null, DomItem c = null)
    {
        return (a == null || a.Simple) & (b == null || b.Simple) & (c == null || c.Simple);
    }

    /// <summary>
    /// Resolves each given node; true when all that are present resolved.
    /// </summary>
    public static bool ResolveAll(DomItem a, DomItem b = null, DomItem c = null)
    {
        return (a == null || a.Resolved) & (b == null || b.Resolved) & (c == null || c.Resolved);
    }

    /// <summary>
    /// An absent node counts as trivial; a node that is not a translator node does not.
    /// </summary>
    public static bool IsTrivial(ConfigNode node)
    {
        return node == null || (node is DomItem item && item.Trivial);
    }

    public static bool AreTrivial(ConfigNode a, ConfigNode b = null, ConfigNode c = null)
    {
        return IsTrivial(a) & IsTrivial(b) & IsTrivial(c);
    }

    /// <summary>
    /// Resolves each given node; true when every one that is present and a translator node
    /// resolved (every node is asked, non-short-circuit &amp;).
    /// </summary>
    public static bool Resolve(ConfigNode a, ConfigNode b = null, ConfigNode c = null)
    {
        return IsResolved(a) & IsResolved(b) & IsResolved(c);
    }

    private static bool IsResolved(ConfigNode node)
    {
        return !(node is DomItem item) || item.Resolved;
    }
}
