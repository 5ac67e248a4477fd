/// <summary>
/// Lays out two child visuals side by side or one above the other. Measure sums the sizes along the
/// stacking axis plus spacing and takes the larger size across it. Draw pins the first child to the
/// leading edge of its bounds and the second to the trailing edge. Visits try the first child, then
/// the second.
/// </summary>
internal sealed class StackVisual : VisualElement
{
    private readonly INode first;
    private readonly bool horizontal;
    private readonly int spacing;
    private readonly INode second;

    /// <summary>
    /// The children and the layout are fixed at construction, so nothing here raises a change
    /// notification.
    /// </summary>
    public StackVisual(INode first, INode second, bool horizontal, int spacing)
    {
        this.first = first;
        this.second = second;
        this.horizontal = horizontal;
        this.spacing = spacing;
    }

    public override bool IsAnimated
    {
        get
        {
            // Animated when either child animates.
            return this.first.Animates || this.second.Animates;
        }
    }

    public override bool IsInteractive
    {
        get
        {
            return this.first.Interacts || this.second.Interacts;
        }
    }

    public override ILinkedNode VisitFirst()
    {
        IVisitable2 visitable;
        ILinkedNode result;
        // The first child wins whenever it yields a node. The second is asked only otherwise, and
        // null means neither did.
        if ((visitable = this.first as IVisitable2) is object && (result = visitable.VisitFirst()) is object)
        {
            return result;
        }
        if ((visitable = this.second as IVisitable2) is object && (result = visitable.VisitFirst()) is object)
        {
            return result;
        }
        return null;
    }

    public override IValueNode VisitNext()
    {
        IVisitable2 visitable;
        IValueNode result;
        if ((visitable = this.first as IVisitable2) is object && (result = visitable.VisitNext()) is object)
        {
            return result;
        }
        if ((visitable = this.second as IVisitable2) is object && (result = visitable.VisitNext()) is object)
        {
            return result;
        }
        return null;
    }

    public override INamedNode VisitLast()
    {
        IVisitable2 visitable;
        INamedNode result;
        if ((visitable = this.first as IVisitable2) is object && (result = visitable.VisitLast()) is object)
        {
            return result;
        }
        if ((visitable = this.second as IVisitable2) is object && (result = visitable.VisitLast()) is object)
        {
            return result;
        }
        return null;
    }

    public override Size2 Measure(RenderContext context)
    {
        Size2 firstSize = this.first.Measure(context);
        Size2 secondSize = this.second.Measure(context);
        if (!this.horizontal)
        {
            // For example, children of 30×10 and 20×15 with spacing 4 stack vertically to 30×29
            // and horizontally to 54×15.
            return new Size2(MathUtil.Max(firstSize.Width, secondSize.Width), firstSize.Height + secondSize.Height + this.spacing);
        }
        return new Size2(firstSize.Width + secondSize.Width + this.spacing, MathUtil.Max(firstSize.Height, secondSize.Height));
    }

    public override void Draw(RenderContext context, Rect bounds, bool tinted)
    {
        // Both children are measured again here instead of reusing a stored result.
        Size2 firstSize = this.first.Measure(context);
        Size2 secondSize = this.second.Measure(context);
        if (this.horizontal)
        {
            // The vertical position comes from RenderContext.Align with no flags, given this
            // child's bottom-aligned position and bounds.Top.
            int top = RenderContext.Align(TextFlags.None, bounds.Bottom - firstSize.Height, bounds.Top, 0);
            this.first.Draw(context, Rect.Create(bounds.Left, top, firstSize.Width, firstSize.Height), tinted);
            top = RenderContext.Align(TextFlags.None, bounds.Bottom - secondSize.Height, bounds.Top, 0);
            // The second child is right-aligned to bounds. The gap between the children is
            // whatever bounds holds beyond their widths, so spacing is not applied here.
            this.second.Draw(context, Rect.Create(bounds.Right - secondSize.Width, top, secondSize.Width, secondSize.Height), tinted);
            return;
        }
        int left = RenderContext.Align(TextFlags.None, bounds.Right - firstSize.Width, bounds.Left);
        this.first.Draw(context, Rect.Create(left, bounds.Top, firstSize.Width, firstSize.Height), tinted);
        left = RenderContext.Align(TextFlags.None, bounds.Right - secondSize.Width, bounds.Left);
        // Vertically, the first child sits at bounds.Top and the second is bottom-aligned, with
        // the horizontal position taken from Align.
        this.second.Draw(context, Rect.Create(left, bounds.Bottom - secondSize.Height, secondSize.Width, secondSize.Height), tinted);
    }
}
