/// <summary>The 2D transforms the procedural images build.</summary>
internal partial struct Matrix3
{
    /// <summary>Same as <see cref="Scaling"/>.</summary>
    public static Matrix3 Scale(double x, double y, double z) => Scaling(x, y, z);

    /// <summary>The map moving points by (x, y) (TransformPoint with weight 1).</summary>
    public static Matrix3 Translation(double x, double y) => new Matrix3(1.0, 0.0, x, 0.0, 1.0, y, 0.0, 0.0, 1.0);
}
