/// <summary>
/// A node made from parsed text: the source range it covers, and whether it is complete.
/// </summary>
internal abstract class ConfigNode
{
    private Point span;
    private bool frozen;

    /// <summary>
    /// True once the node is complete and handed over (a unit held by a library, a library with
    /// its built-ins); it is not changed after that.
    /// </summary>
    public bool IsFrozen => frozen;

    /// <summary>The source range the node covers; empty for a node that was not parsed.</summary>
    public Point Span => span;

    public void SetSpan(Point value)
    {
        span = value;
    }

    /// <summary>True when the node is complete; a rule overrides this with its own check.</summary>
    public virtual bool IsValid() => true;

    public void Freeze()
    {
        frozen = true;
    }
}
