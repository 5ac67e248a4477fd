/// <summary>A config value holding a 3D vector.</summary>
internal sealed class VectorValue
{
    public readonly double X;
    public readonly double Y;
    public readonly double Z;

    public VectorValue(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
    }
}
