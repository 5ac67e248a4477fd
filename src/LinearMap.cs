using System;

/// <summary>
/// A linear map y = x * Scale + Offset, with Factor and Bias for its inverse x = y * Factor + Bias.
/// </summary>
internal struct LinearMap
{
    public double Scale;
    public double Offset;
    public double Factor;
    public double Bias;

    public double Shift => Offset;

    /// <summary>The map with the point's X as scale and Y as offset.</summary>
    public static implicit operator LinearMap(Point2 p)
    {
        LinearMap map = new LinearMap();
        map.Scale = p.X;
        map.Offset = p.Y;
        map.Factor = p.X == 0.0 ? 0.0 : 1.0 / p.X;
        map.Bias = p.X == 0.0 ? 0.0 : -p.Y / p.X;
        return map;
    }

    /// <summary>The map taking from0..from1 onto to0..to1.</summary>
    public static LinearMap Between(double from0, double from1, double to0, double to1)
    {
        LinearMap map = new LinearMap();
        map.Scale = from1 == from0 ? 0.0 : (to1 - to0) / (from1 - from0);
        map.Offset = to0 - from0 * map.Scale;
        map.Factor = to1 == to0 ? 0.0 : (from1 - from0) / (to1 - to0);
        map.Bias = from0 - to0 * map.Factor;
        return map;
    }
}
