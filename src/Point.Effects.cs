internal partial struct Point
{
    /// <summary>Tells whether the two ranges share at least one value.</summary>
    public bool __n9349bf43b72f1b7fd866a7d4(Point other) => !Intersect(other).IsEmpty;

    /// <summary>The smallest range covering both; an empty range adds nothing.</summary>
    public Point __n0c20219ffcc6d3c93d219727(Point other) => Union(other);
}
