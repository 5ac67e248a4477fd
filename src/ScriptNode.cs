/// <summary>
/// Base of the config language's syntax nodes: a translator node that stands at a place in the
/// script, checked through <see cref="Validate"/> and resolved through <see cref="Resolve"/>.
/// </summary>
internal abstract class ScriptNode : DomItem, ExpressionNode
{
    /// <summary>Where the node stands in its script; the same range as <see cref="DomItem.Location"/>.</summary>
    public Point Position => Span;

    public void SetPosition(Point value)
    {
        SetSpan(value);
    }

    /// <summary>Reports what is wrong with the node; node types with children check them too.</summary>
    public virtual void Validate(ErrorCollector errors)
    {
    }

    /// <summary>Resolves the names below the node; false while some are still open.</summary>
    protected virtual bool Resolve()
    {
        return true;
    }

    public sealed override void ApplyRules(ErrorCollector errors)
    {
        Validate(errors);
    }

    protected sealed override bool ResolveSelf()
    {
        return Resolve();
    }
}
