[Flag]
[Inline]
internal partial struct LayoutMetrics
{
    public readonly int Columns;
    public readonly int MinWidth;
    public readonly int MaxWidth;
    public readonly int Spacing;

    /// <summary>
    /// Parameters arrive in the order columns, minWidth, maxWidth, spacing, and each is stored in
    /// its matching field.
    /// </summary>
    public LayoutMetrics(int columns, int minWidth, int maxWidth, int spacing)
    {
        this.MinWidth = minWidth;
        this.Columns = columns;
        this.MaxWidth = maxWidth;
        this.Spacing = spacing;
    }

    /// <summary>
    /// Min and max width are both 300, so the default width is fixed.
    /// </summary>
    public static readonly LayoutMetrics Defaults = new LayoutMetrics(15, 300, 300, 10);
}
