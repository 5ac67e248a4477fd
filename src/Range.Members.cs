internal readonly partial struct Range
{
    public static Range FromMinMax(float min, float max) => new Range(min, max);
}

internal readonly partial struct Range
{
    public static Range All => Unbounded;
}
