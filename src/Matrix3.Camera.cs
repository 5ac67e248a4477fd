using System;

internal partial struct Matrix3
{
    /// <summary>The rotation by <paramref name="angle"/> radians about the unit axis (counter-clockwise looking down the axis).</summary>
    public static Matrix3 Rotation(Vector3 axis, double angle)
    {
        double c = Math.Cos(angle), s = Math.Sin(angle), t = 1d - c;
        double x = axis.X, y = axis.Y, z = axis.Z;
        return new Matrix3(
            t * x * x + c, t * x * y - s * z, t * x * z + s * y,
            t * x * y + s * z, t * y * y + c, t * y * z - s * x,
            t * x * z - s * y, t * y * z + s * x, t * z * z + c);
    }
}
