/// <summary>A config value holding a 2D point.</summary>
internal sealed class PointValue
{
    public readonly double X;
    public readonly double Y;

    public PointValue(double x, double y)
    {
        X = x;
        Y = y;
    }
}
