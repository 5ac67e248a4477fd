internal partial struct LayoutMetrics
{
    /// <summary>The longest time in ms between press and release that still counts as a click (MinWidth; 300 by default).</summary>
    public int ClickThreshold => MinWidth;
}
