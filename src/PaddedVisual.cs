/*
 * Wraps one child in margins and an optional border, all described by an AnimationClip. Measure
 * adds the offset and origin margins and, when the clip has frames, a border of Count2 on each
 * side. Draw uses the same quantities: it draws the border inside the offset margin and draws the
 * child inside offset, border and origin together. Visits pass through to the child.
 */
using System;

internal sealed class PaddedVisual : VisualElement, ILinkedNode, IVisitable2, INode, ConfigBase
{
    public INode Child
    {
        get
        {
            return this.child;
        }
        set
        {
            // Unlike Timing, this setter notifies every time, even when the same child is assigned
            // again.
            this.child = value;
            this.NotifyChanged();
        }
    }

    public override bool IsAnimated
    {
        get
        {
            return PackedColor.IsTransparent(this.timing.Stamp);
        }
    }

    public override bool IsInteractive
    {
        get
        {
            // A null Child throws here, in Measure and in Draw.
            return this.child.Interacts;
        }
    }

    public AnimationClip Timing
    {
        get
        {
            return this.timing;
        }
        set
        {
            if (value == this.timing)
            {
                return;
            }
            this.timing = value;
            this.NotifyChanged();
        }
    }

    public override ILinkedNode VisitFirst()
    {
        return this;
    }

    public override IValueNode VisitNext()
    {
        // A child that is not visitable ends the search with null.
        IVisitable2 visitable;
        if (!((visitable = this.child as IVisitable2) is object))
        {
            return null;
        }
        return visitable.VisitNext();
    }

    public override INamedNode VisitLast()
    {
        IVisitable2 visitable;
        if (!((visitable = this.child as IVisitable2) is object))
        {
            return null;
        }
        return visitable.VisitLast();
    }

    public override Size2 Measure(RenderContext context)
    {
        Margin offset = this.timing.Offset;
        Margin origin = this.timing.Origin;
        // For example, a 50×20 child with an offset of 4 horizontally, 2 vertically and a zero
        // origin grows to 54×22.
        Size2 size = this.child.Measure(context).Grow(offset.Horizontal + origin.Horizontal, offset.Vertical + origin.Vertical);
        if (this.timing.HasFrames)
        {
            // Count2 is added per side, so twice per axis. With a count of one, the 54×22 example
            // becomes 56×24, which matches the per-edge expansion in Draw.
            int border = this.timing.Count2 * 2;
            size = size.Grow(border, border);
        }
        return size;
    }

    public override void Draw(RenderContext context, Rect bounds, bool tinted)
    {
        long fill = this.timing.StartTime;
        long stroke = this.timing.Duration;
        if (tinted)
        {
            long stamp = ((StampedBase)this.timing).Stamp;
            if (PackedColor.IsTransparent(stamp))
            {
                return;
            }
            fill = PackedColor.Multiply(fill, stamp);
            stroke = PackedColor.Multiply(stroke, stamp);
        }
        // Tinted drawing and render mode 0 use a one-pixel line; otherwise the line is Count2
        // wide.
        int lineWidth = (tinted || (int)context.RenderMode == 0) ? 1 : this.timing.Count2;
        Margin margin = this.timing.Offset;
        int inset;
        int outset;
        if (this.timing.HasFrames)
        {
            int border = this.timing.Count2;
            margin = margin.Expand(border, border, border, border);
            // Splits the line around the inner edge: width 1 gives 1 and 1, width 2 gives 1 and 2,
            // and width 3 gives 2 and 2.
            inset = (lineWidth + 1) / 2;
            outset = (lineWidth + 2) / 2;
        }
        else
        {
            inset = (outset = 0);
        }
        Rect inner = bounds.Inflate(-margin.Left, -margin.Top, -margin.Right, -margin.Bottom);
        // The width is set only for the border and reset to 1 right after, so the child draws with
        // width 1.
        context.LineWidth = lineWidth;
        context.DrawBorder(inner.Inflate(inset, inset, outset, outset), this.timing.Index, fill, stroke, BorderFlags.All);
        context.LineWidth = 1f;
        // The child's area leaves room for offset, border and origin together.
        margin = margin.Add(this.timing.Origin);
        inner = bounds.Inflate(-margin.Left, -margin.Top, -margin.Right, -margin.Bottom);
        this.child.Draw(context, inner, tinted);
    }

    protected override int RenderLayer
    {
        get
        {
            // The clip's LayerIndex decides the layer this element renders in.
            return this.timing.LayerIndex;
        }
    }

    private INode child;
    private AnimationClip timing;
}
