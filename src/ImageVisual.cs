/// <summary>
/// Leaf visual that draws one image resource, looked up by its Paint key, at the bounds it is
/// given, with the frame value and channel swizzle taken from a MotionClip. Measure reports the
/// resource's own size, and both setters notify only when the value actually changes.
/// </summary>
internal sealed class ImageVisual : VisualElement, IValueNode, IVisitable2, INode, ConfigBase
{
    public IComparableKey Paint
    {
        get
        {
            return this.paint;
        }
        set
        {
            // Uses an equality check, not a reference check, so assigning an equal key raises no
            // change.
            if (EqualityHelper<IComparableKey>.AreEqual(value, this.paint))
            {
                return;
            }
            this.paint = value;
            this.NotifyChanged();
        }
    }

    public override bool IsAnimated
    {
        get
        {
            // Animated when PackedColor.IsTransparent holds for the frame source's stamp. A null
            // FrameSource throws here and in Draw.
            return PackedColor.IsTransparent(this.frameSource.Stamp);
        }
    }

    public MotionClip FrameSource
    {
        get
        {
            return this.frameSource;
        }
        set
        {
            if (this.frameSource == value)
            {
                return;
            }
            this.frameSource = value;
            this.NotifyChanged();
        }
    }

    public override IValueNode VisitNext()
    {
        return this;
    }

    public override Size2 Measure(RenderContext context)
    {
        if (this.paint == null)
        {
            return Size2.Empty;
        }
        Drawable drawable;
        // A null resource from the cache gives an empty size, as does a missing Paint.
        if (!((drawable = (Drawable)context.Resources.GetOrCreate(this.paint, null)) is object))
        {
            return Size2.Empty;
        }
        return drawable.Size;
    }

    public override void Draw(RenderContext context, Rect bounds, bool tinted)
    {
        long frame = this.frameSource.Frame;
        // When tinted, a transparent stamp skips drawing entirely; otherwise the frame value is
        // multiplied by the stamp.
        if (tinted)
        {
            long stamp = ((StampedBase)this.frameSource).Stamp;
            if (PackedColor.IsTransparent(stamp))
            {
                return;
            }
            frame = PackedColor.Multiply(frame, stamp);
        }
        // This check comes after the tint test, so FrameSource is read even when Paint is null.
        if (this.paint == null)
        {
            return;
        }
        IntVector4 texCoords = this.frameSource.TexCoords;
        // The clip's texture coordinates set the channel order for this one draw. The reset below
        // restores 0,1,2,3 so later draws are unaffected.
        context.SetSwizzle(texCoords.X, texCoords.Y, texCoords.Z, texCoords.W);
        context.DrawImage((Drawable)context.Resources.GetOrCreate(this.paint, null), bounds.Left, bounds.Top, bounds.Width, bounds.Height, TextFlags.Default, frame);
        context.SetSwizzle(0, 1, 2, 3);
    }

    private IComparableKey paint;
    private MotionClip frameSource;
}
