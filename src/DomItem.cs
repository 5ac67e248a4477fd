/// <summary>
/// Base of the translator's syntax nodes: the checks that nodes answer from their children
/// (purity, simplicity, triviality, content, resolution), cached until <see cref="Touch"/>.
/// </summary>
internal abstract class DomItem : ConfigNode, ExpressionNode
{
    private bool? pure;
    private bool? simple;
    private bool? resolved;

    /// <summary>
    /// Where the node stands in its source text; empty for a node that was not parsed.
    /// </summary>
    public Point Location => Span;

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

    /// <summary>
    /// Reports what is wrong with this node to <paramref name="errors"/>; node types add their
    /// own checks on top of the base ones.
    /// </summary>
    public virtual void ApplyRules(ErrorCollector errors)
    {
    }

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

    internal void SetLocation(Point value)
    {
        SetSpan(value);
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
