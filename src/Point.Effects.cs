internal partial struct Point
{
    /// <summary>Tells whether the two ranges share at least one value.</summary>
    public bool Overlaps(Point other) => !Intersect(other).IsEmpty;

    /// <summary>The smallest range covering both; an empty range adds nothing.</summary>
    public Point Cover(Point other) => Union(other);
}
