using System;

/// <summary>
/// The names panels and widgets use for the fields of a constraint: the widget style maps dock flags to
/// Alignment, foreground to WidthMode, border to HeightMode, outline to Overflow, base geometry to
/// OuterMargin, max size to Offset and size to Gap.
/// </summary>
internal partial struct Constraint
{
    public TextFlags DockFlags => Alignment;

    public BindMode Foreground => WidthMode;

    public BindMode Border => HeightMode;

    public BindMode Outline => Overflow;

    public Margin BaseGeometry => OuterMargin;

    public Size2 MaxSize => Offset;

    public Size2 Size => Gap;

    /// <summary>A constraint placing a widget in the grid cell (column, row) spanning the given cells.</summary>
    public static Constraint Cell(int column, int row, int columnSpan = 1, int rowSpan = 1) => Create(column, row, columnSpan, rowSpan);

    public static Constraint Define(int column, int row, int columnSpan = 1, int rowSpan = 1) => Create(column, row, columnSpan, rowSpan);

    public static Constraint From(Rect bounds) => Create(bounds);

    /// <summary>Margin and padding set to zero, so the widget fills its cell.</summary>
    public Constraint Grow() => Reset();

    public Constraint With(Constraint overlay) => Merge(overlay);

    public Constraint With(TextFlags alignment) => WithAlignment(alignment);

    public Constraint With(BindMode width) => WithWidth(width);

    public Constraint With(int margin) => WithMargin(margin);

    public Constraint With(Margin margin) => WithMargin(margin);

    public Constraint With(Size2 gap) => WithGap(gap);

    public Constraint WithSecondary(BindMode height) => WithHeight(height);

    public Constraint WithSecondary(int padding) => WithPadding(padding);

    public Constraint WithSecondary(Margin padding) => WithPadding(padding);

    public Constraint WithSecondary(Size2 offset) => WithOffset(offset);

    public Constraint WithTertiary(BindMode overflow) => WithOverflow(overflow);

    public Constraint WithAlignment(BindMode height) => WithHeight(height);

    public Constraint WithStretch(BindMode width) => WithWidth(width);

    public Constraint WithExpand(BindMode overflow) => WithOverflow(overflow);

    public Constraint WithHorizontal(BindMode width) => WithWidth(width);

    public Constraint WithHorizontal(Margin margin) => WithMargin(margin);

    public Constraint WithVertical(BindMode height) => WithHeight(height);

    public Constraint WithVertical(Margin padding) => WithPadding(padding);

    public Constraint WithLayer(BindMode overflow) => WithOverflow(overflow);

    public Constraint Weight(int margin) => WithMargin(margin);

    public Constraint Weight(BindMode width) => WithWidth(width);

    public Constraint Define(int padding) => WithPadding(padding);

    public Constraint Define(BindMode height) => WithHeight(height);

    public Constraint Define(TextFlags alignment) => WithAlignment(alignment);

    public Constraint Fill(BindMode overflow) => WithOverflow(overflow);

    /// <summary>The constraint a component starts from: padding 1, margin 2.</summary>
    public static Constraint Default => Standard;

    /// <summary>Names GuiComponent's style uses: inner padding as its padding.</summary>
    public BindMode Width => WidthMode;

    public BindMode Height => HeightMode;

    public Margin Padding => InnerPadding;
}

/// <summary>
/// The bounds under the name GuiComponent's margin rectangle uses. An extension, so that inside Constraint
/// the simple name Margin still means the Margin type.
/// </summary>
internal static class ConstraintGuiExtensions
{
    extension(Constraint constraint)
    {
        public Rect Margin => constraint.Bounds;
    }
}
