//Axis-sensitive part of container layout, one instance for horisontal and one for vertical axis.
//All logic that may be axis-dependent is implemented here, e.g. size calculations and alignment functions.

internal abstract class LayoutAxis : IIndexMap<GuiComponent>
{
    /// <summary>
    /// Axis selector passed in by each subclass constructor. IsMaxSizeSet, TestFlagX and TestFlagB
    /// AND it with component properties, so each of them answers for this axis only.
    /// </summary>
    private readonly BindMode flag;

    internal LayoutAxis(BindMode flag)
    {
        this.flag = flag;
    }

    /// <summary>
    /// Masks DockFlags with the horizontal mask when this is the horizontal axis and with the
    /// vertical mask otherwise. Fixed, fractional and independent fill map to 0, parent and
    /// combined fill map to 1 greater, and every other value (including no fill bits) maps to 1.
    /// </summary>
    public int GetSizeKind(GuiComponent c)
    {
        switch (c.DockFlags & (flag == BindMode.AxisHorisontal ? TextFlags.AxisHorisontalMask : TextFlags.AxisVerticalMask))
        {
            case TextFlags.AxisMeasureFillAmountFixed:
            case TextFlags.AxisMeasureFillAmountFractional:
            case TextFlags.AxisMeasureFillAmountIndependant:
                return 0;
            case TextFlags.AxisMeasureFillAmountParent:
            case TextFlags.AxisMeasureFillAmountCombined:
                return 2;
            default:
                return 1;
        }
    }
    /// <summary>
    /// Per-axis accessors. AutoSizeMode answers each one from the horizontal side (Left/Right,
    /// Width, X) and FixedSizeMode from the vertical side (Top/Bottom, Height, Y).
    /// </summary>
    public abstract int MeasureWidth(GuiComponent c);
    public abstract void ApplyLayout(GuiComponent c, int value, int x, int y);
    public abstract Point GetOrigin(GuiComponent c);
    public abstract Pair<int, int> GetMinSize(GuiComponent c);
    public abstract Pair<int, int> GetMaxSize(GuiComponent c);
    public abstract int GetWidth(GuiComponent c);
    public abstract int GetAbsolutePosition(GuiComponent c);
    public abstract int GetMarginLeft(GuiComponent c);

    /// <summary>
    /// The explicit cast throws InvalidCastException when a non-null component that is not a Panel
    /// is passed.
    /// </summary>
    public IReadOnlyList<GuiComponent> GetChildren(GuiComponent c)
    {
        return ((Panel)c).children;
    }
    public bool IsMaxSizeSet(GuiComponent c)
    {
        return (c.Foreground & flag) != 0;
    }
    public bool TestFlagX(GuiComponent c)
    {
        return (c.Border & flag) != 0;
    }
    /// <summary>
    /// Unlike the flag tests around it, this ignores the axis: a Hollow component counts on both
    /// axes.
    /// </summary>
    public bool IsFixedType(GuiComponent c)
    {
        return c.Visibility == ResultKind.Hollow;
    }
    public bool TestFlagB(GuiComponent c)
    {
        return (c.Outline & flag) != 0;
    }

}

/// <summary>
/// Horizontal axis. The constructor is private, so AutoInstance is the only instance, and it is the
/// one every Panel hands to its horizontal AxisLayout.
/// </summary>
internal sealed class AutoSizeMode : LayoutAxis
{
    /// <summary>
    /// The horizontal axis contributes no measured amount; only the vertical counterpart measures
    /// anything.
    /// </summary>
    public override int MeasureWidth(GuiComponent c)
    {
        return 0;
    }
    public override void ApplyLayout(GuiComponent c, int value, int x, int y)
    {
        c.SetAnchor(value, x, y);
    }
    public override Point GetOrigin(GuiComponent c)
    {
        // Packs the left and right margins into a Point, X holding Left and Y holding Right.
        Rect t = c.Margin;
        return Point.Create(t.Left, t.Right);
    }
    public override Pair<int, int> GetMinSize(GuiComponent c)
    {
        Margin t = ((Panel)c).Geometry;
        return Pair<int, int>.Create(t.Left, t.Right);
    }
    public override Pair<int, int> GetMaxSize(GuiComponent c)
    {
        Margin t = c.ResolvedSize;
        return Pair<int, int>.Create(t.Left, t.Right);
    }
    public override int GetWidth(GuiComponent c)
    {
        return c.Width;
    }
    public override int GetAbsolutePosition(GuiComponent c)
    {
        return c.Position.X;
    }
    public override int GetMarginLeft(GuiComponent c)
    {
        return c.Size.X;
    }
    private AutoSizeMode() : base(BindMode.AxisHorisontal)
    {
    }

    //Static cross-reference instance
    [Singleton]
    internal static readonly AutoSizeMode AutoInstance = new AutoSizeMode();
}
/// <summary>
/// Vertical axis. Only FixedInstance exists, and it backs every Panel's vertical AxisLayout.
/// </summary>
internal sealed class FixedSizeMode : LayoutAxis
{
    /// <summary>
    /// Only children whose vertical fill kind is Fractional report a size, and EnsureLayout runs
    /// before ZOrder is read. Panel.ComputeZOrder selects children with this same test.
    /// </summary>
    public override int MeasureWidth(GuiComponent c)
    {
        if ((c.DockFlags & TextFlags.AxisVerticalMask) != TextFlags.AxisMeasureFillAmountFractional)
            return 0;
        c.EnsureLayout();
        return c.ZOrder;
    }
    public override void ApplyLayout(GuiComponent c, int value, int x, int y)
    {
        c.SetBoundsAndPosition(value, x, y);
    }
    public override Point GetOrigin(GuiComponent c)
    {
        // Top and bottom margins travel as X and Y of the Point, mirroring the horizontal
        // Left/Right pair.
        Rect t = c.Margin;
        return Point.Create(t.Top, t.Bottom);
    }
    public override Pair<int, int> GetMinSize(GuiComponent c)
    {
        Margin t = ((Panel)c).Geometry;
        return Pair<int, int>.Create(t.Top, t.Bottom);
    }
    public override Pair<int, int> GetMaxSize(GuiComponent c)
    {
        Margin t = c.ResolvedSize;
        return Pair<int, int>.Create(t.Top, t.Bottom);
    }
    public override int GetWidth(GuiComponent c)
    {
        return c.Height;
    }
    public override int GetAbsolutePosition(GuiComponent c)
    {
        return c.Position.Y;
    }
    public override int GetMarginLeft(GuiComponent c)
    {
        return c.Size.Y;
    }
    private FixedSizeMode() : base(BindMode.AxisVertical)
    {
    }

    //Static cross-reference instance
    [Singleton]
    internal static readonly FixedSizeMode FixedInstance = new FixedSizeMode();
}
