/// <summary>
/// Base of the translator's syntax nodes: the checks that nodes answer from their children
/// (purity, simplicity, triviality, content, resolution), cached until <see cref="Touch"/>.
/// </summary>
internal abstract class DomItem : ConfigNode
{
    private bool? pure;
    private bool? simple;
    private bool? resolved;

    /// <summary>
    /// True when evaluating the node has no side effects.
    /// </summary>
    internal bool Pure => pure ?? (bool)(pure = IsPure());

    /// <summary>
    /// True when the node holds no construct that needs special handling when emitted.
    /// </summary>
    internal bool Simple => simple ?? (bool)(simple = IsSimple());

    /// <summary>
    /// True when every name below the node has been resolved.
    /// </summary>
    internal bool Resolved => resolved ?? (bool)(resolved = ResolveSelf());

    internal bool Trivial => IsTrivial();

    internal bool Contentful => HasContent();

    protected virtual bool IsPure()
    {
        return false;
    }

    protected virtual bool IsSimple()
    {
        return true;
    }

    protected virtual bool IsTrivial()
    {
        return false;
    }

    protected virtual bool HasContent()
    {
        return true;
    }

    protected virtual bool ResolveSelf()
    {
        return true;
    }

    /// <summary>
    /// Computes what the node caches about itself.
    /// </summary>
    protected virtual void EnsureComputed()
    {
    }

    /// <summary>
    /// Forgets the cached checks, after the node was moved or changed.
    /// </summary>
    protected void Touch()
    {
        pure = null;
        simple = null;
        resolved = null;
    }
}
