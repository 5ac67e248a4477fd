/// <summary>A shape whose extent along a box axis can be measured.</summary>
internal interface IMeasureSource
{
    /// <summary>The largest distance from the shape to the box axis, and the range along it; -1 when empty.</summary>
    double GetRange(Box box, out Interval range);
}
