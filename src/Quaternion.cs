using System;

/// <summary>A rotation quaternion (X, Y, Z vector part, W scalar part).</summary>
internal readonly struct Quaternion
{
    public readonly double X;
    public readonly double Y;
    public readonly double Z;
    public readonly double W;

    public Quaternion(double x, double y, double z, double w)
    {
        X = x;
        Y = y;
        Z = z;
        W = w;
    }

    /// <summary>The rotation an angular velocity (radians per time unit about its axis) makes in dt.</summary>
    public static Quaternion FromAngularVelocity(double dt, double wx, double wy, double wz)
    {
        double rate = Math.Sqrt(wx * wx + wy * wy + wz * wz);
        if (rate == 0)
        {
            return new Quaternion(0, 0, 0, 1);
        }
        double half = rate * dt * 0.5;
        double s = Math.Sin(half) / rate;
        return new Quaternion(wx * s, wy * s, wz * s, Math.Cos(half));
    }

    /// <summary>This quaternion times (x, y, z, w): the rotation (x, y, z, w) followed by this one.</summary>
    public Quaternion Multiply(double x, double y, double z, double w)
    {
        return new Quaternion(
            W * x + X * w + Y * z - Z * y,
            W * y - X * z + Y * w + Z * x,
            W * z + X * y - Y * x + Z * w,
            W * w - X * x - Y * y - Z * z);
    }

    /// <summary>The quaternion scaled to unit length; a zero quaternion gives the identity.</summary>
    public Quaternion Normalized()
    {
        double length = Math.Sqrt(X * X + Y * Y + Z * Z + W * W);
        if (length == 0)
        {
            return new Quaternion(0, 0, 0, 1);
        }
        return new Quaternion(X / length, Y / length, Z / length, W / length);
    }
}
