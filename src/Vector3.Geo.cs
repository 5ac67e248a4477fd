internal partial struct Vector3
{
    /// <summary>Each component scaled by its own factor.</summary>
    public Vector3 Multiply(double x, double y, double z) => new Vector3(X * x, Y * y, Z * z);
}

internal partial struct Vector3
{
    /// <summary>The three values weighted by X, Y and Z (barycentric interpolation).</summary>
    public double Blend(double a, double b, double c) => X * a + Y * b + Z * c;
}
