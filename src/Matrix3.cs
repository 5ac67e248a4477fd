using System;

/// <summary>A 3x3 matrix of doubles, row-major: Mrc is row r, column c.</summary>
internal partial struct Matrix3 : IEquatable<Matrix3>
{
    public static readonly Matrix3 Identity = new Matrix3(1.0, 0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0, 1.0);
    /// <summary>A matrix of NaNs: no mapping known.</summary>
    public static readonly Matrix3 Undefined = new Matrix3(double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);

    /// <summary>The diagonal matrix scaling each axis by its factor.</summary>
    public static Matrix3 Scaling(double x, double y, double z) => new Matrix3(x, 0.0, 0.0, 0.0, y, 0.0, 0.0, 0.0, z);

    public double M00, M01, M02;
    public double M10, M11, M12;
    public double M20, M21, M22;

    public Matrix3(double m00, double m01, double m02, double m10, double m11, double m12, double m20, double m21, double m22)
    {
        M00 = m00; M01 = m01; M02 = m02;
        M10 = m10; M11 = m11; M12 = m12;
        M20 = m20; M21 = m21; M22 = m22;
    }

    /// <summary>
    /// The matrix whose columns are the given axes. Flag 2 first makes the axes orthogonal
    /// (Gram-Schmidt in the given order), flag 1 scales them to unit length.
    /// </summary>
    public static Matrix3 FromAxes(Vector3 x, Vector3 y, Vector3 z, int flags)
    {
        if ((flags & 2) != 0)
        {
            y = y.Subtract(x.Multiply(x.Dot(y) / x.LengthSquared));
            z = z.Subtract(x.Multiply(x.Dot(z) / x.LengthSquared)).Subtract(y.Multiply(y.Dot(z) / y.LengthSquared));
        }
        if ((flags & 1) != 0)
        {
            x = x.Normalized();
            y = y.Normalized();
            z = z.Normalized();
        }
        return new Matrix3(x.X, y.X, z.X, x.Y, y.Y, z.Y, x.Z, y.Z, z.Z);
    }

    public double Determinant => M00 * (M11 * M22 - M12 * M21) - M01 * (M10 * M22 - M12 * M20) + M02 * (M10 * M21 - M11 * M20);

    /// <summary>The inverse matrix (infinite or NaN entries when singular).</summary>
    public Matrix3 Inverse
    {
        get
        {
            double d = 1.0 / Determinant;
            return new Matrix3(
                (M11 * M22 - M12 * M21) * d, (M02 * M21 - M01 * M22) * d, (M01 * M12 - M02 * M11) * d,
                (M12 * M20 - M10 * M22) * d, (M00 * M22 - M02 * M20) * d, (M02 * M10 - M00 * M12) * d,
                (M10 * M21 - M11 * M20) * d, (M01 * M20 - M00 * M21) * d, (M00 * M11 - M01 * M10) * d);
        }
    }

    /// <summary>The product this × m.</summary>
    public Matrix3 Multiply(Matrix3 m)
    {
        return new Matrix3(
            M00 * m.M00 + M01 * m.M10 + M02 * m.M20, M00 * m.M01 + M01 * m.M11 + M02 * m.M21, M00 * m.M02 + M01 * m.M12 + M02 * m.M22,
            M10 * m.M00 + M11 * m.M10 + M12 * m.M20, M10 * m.M01 + M11 * m.M11 + M12 * m.M21, M10 * m.M02 + M11 * m.M12 + M12 * m.M22,
            M20 * m.M00 + M21 * m.M10 + M22 * m.M20, M20 * m.M01 + M21 * m.M11 + M22 * m.M21, M20 * m.M02 + M21 * m.M12 + M22 * m.M22);
    }

    public Vector3 Multiply(Vector3 v) => new Vector3(M00 * v.X + M01 * v.Y + M02 * v.Z, M10 * v.X + M11 * v.Y + M12 * v.Z, M20 * v.X + M21 * v.Y + M22 * v.Z);

    public bool Equals(Matrix3 o) => M00 == o.M00 && M01 == o.M01 && M02 == o.M02 && M10 == o.M10 && M11 == o.M11 && M12 == o.M12 && M20 == o.M20 && M21 == o.M21 && M22 == o.M22;
    public override bool Equals(object obj) => obj is Matrix3 m && Equals(m);
    public override int GetHashCode() => HashCode.Combine(M00, M01, M02, M10, M11, M12, M20, HashCode.Combine(M21, M22));
}
