internal abstract partial class VisualElement : NotifyingBase, IVisitable2, INode, ConfigBase
{
    /// <summary>
    /// Defaults for leaf elements; subclasses override these to report animation or interaction
    /// from their own state.
    /// </summary>
    public virtual bool IsAnimated
    {
        get
        {
            return false;
        }
    }

    public virtual bool IsInteractive
    {
        get
        {
            return false;
        }
    }

    public abstract Size2 Measure(RenderContext context);

    public abstract void Draw(RenderContext context, Rect bounds, bool tinted);

    /// <summary>
    /// The visit hooks return null to mean no node of that kind. PaddedVisual and StackVisual
    /// forward them to their children.
    /// </summary>
    [Hook]
    public virtual ILinkedNode VisitFirst()
    {
        return null;
    }

    [Hook]
    public virtual IValueNode VisitNext()
    {
        return null;
    }

    [Hook]
    public virtual INamedNode VisitLast()
    {
        return null;
    }
}
