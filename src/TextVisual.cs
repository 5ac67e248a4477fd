internal sealed partial class TextVisual : VisualElement, INamedNode, IVisitable2, INode, ConfigBase
{
    public string Text
    {
        get
        {
            // Returns null when no text is set.
            return this.font?.Source;
        }
        set
        {
            // Goes through the Font setter, so parsing a new string notifies and resets the
            // layout; null clears the text.
            this.Font = ((value is object) ? DocCommentParser.Parse(value) : null);
        }
    }

    public DocCommentParser Font
    {
        get
        {
            return this.font;
        }
        set
        {
            // A reference check, so a newly parsed but identical text still counts as a change.
            if (this.font == value)
            {
                return;
            }
            this.font = value;
            this.NotifyChanged();
            // Drops the cached layout so that it is built again for the new text.
            this.ResetLayout();
        }
    }

    public override bool IsAnimated
    {
        get
        {
            // Animated when PackedColor.IsTransparent holds for the style's stamp.
            return PackedColor.IsTransparent(this.style.Stamp);
        }
    }

    public override bool IsInteractive
    {
        get
        {
            return true;
        }
    }

    public TextRunStyle Style
    {
        get
        {
            return this.style;
        }
        set
        {
            if (this.style == value)
            {
                return;
            }
            this.style = value;
            this.NotifyChanged();
            // A style change also resets the layout, since it can affect measurement.
            this.ResetLayout();
        }
    }

    public override INamedNode VisitLast()
    {
        return this;
    }

    public override Size2 Measure(RenderContext context)
    {
        // No layout means no font handle, so the size is empty.
        if (this.EnsureLayout(context) is null)
        {
            return Size2.Empty;
        }
        return this.size;
    }

    public override void Draw(RenderContext context, Rect bounds, bool tinted)
    {
        FontHandle handle;
        if ((handle = this.EnsureLayout(context)) is null)
        {
            return;
        }
        long end = this.style.End2;
        long start = this.style.Start2;
        // When tinted, a transparent stamp skips drawing; otherwise both style values are
        // multiplied by it.
        if (tinted)
        {
            long stamp = ((StampedBase)this.style).Stamp;
            if (PackedColor.IsTransparent(stamp))
            {
                return;
            }
            end = PackedColor.Multiply(end, stamp);
            start = PackedColor.Multiply(start, stamp);
        }
        if (this.runs.Length == 0)
        {
            return;
        }
        // The block is aligned vertically by the style's Blend2 within bounds, then shifted down
        // to the first baseline.
        int top = RenderContext.Align(this.style.Blend2, bounds.Bottom - this.size.Height, bounds.Top, 0) + this.baseline;
        for (int line = 0; line < this.runs.Length; line++)
        {
            // Each line is aligned horizontally by its own run's advance, and each following line
            // sits lineHeight lower.
            int left = RenderContext.Align(this.style.Blend2, bounds.Right - this.runs[line].Advance + 1, bounds.Left);
            context.DrawText(handle, this.font.GetLine(line), left, top, end, TextFlags.Default, start);
            top += this.lineHeight;
        }
    }

    protected override int RenderLayer
    {
        get
        {
            return this.style.LayerIndex;
        }
    }

    private void ResetLayout()
    {
        // Clears every cached layout value, setting the version to -1 and the size to empty.
        this.runs = null;
        this.layoutContext = null;
        this.layoutVersion = -1;
        this.size = Size2.Empty;
    }

    private int lineHeight;
    private int baseline;
    private TextRun[] runs;
    [Expression]
    private RenderContext layoutContext;
    private int layoutVersion;
    private TextRunStyle style;
    private DocCommentParser font;
    private Size2 size;
}
