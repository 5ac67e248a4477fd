using System;

/// <summary>A 4x4 matrix of doubles, row-major: Mrc is row r, column c (0-based).</summary>
internal partial struct Matrix42 : IEquatable<Matrix42>
{
    public static readonly Matrix42 Identity = new Matrix42(1.0, 0.0, 0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0, 0.0, 1.0);

    public double M00, M01, M02, M03;
    public double M10, M11, M12, M13;
    public double M20, M21, M22, M23;
    public double M30, M31, M32, M33;

    public Matrix42(double m00, double m01, double m02, double m03, double m10, double m11, double m12, double m13,
        double m20, double m21, double m22, double m23, double m30, double m31, double m32, double m33)
    {
        M00 = m00; M01 = m01; M02 = m02; M03 = m03;
        M10 = m10; M11 = m11; M12 = m12; M13 = m13;
        M20 = m20; M21 = m21; M22 = m22; M23 = m23;
        M30 = m30; M31 = m31; M32 = m32; M33 = m33;
    }

    // The fourth column and row under 1-based names.
    public double M14 => M03;
    public double M24 => M13;
    public double M34 => M23;
    public double M41 => M30;
    public double M42 => M31;
    public double M43 => M32;
    public double M44 => M33;

    public DoubleVector4 GetRow(int row)
    {
        switch (row)
        {
            case 0: return new DoubleVector4(M00, M01, M02, M03);
            case 1: return new DoubleVector4(M10, M11, M12, M13);
            case 2: return new DoubleVector4(M20, M21, M22, M23);
            case 3: return new DoubleVector4(M30, M31, M32, M33);
            default: throw new ArgumentOutOfRangeException(nameof(row));
        }
    }

    /// <summary>The product this × m.</summary>
    public Matrix42 Multiply(Matrix42 m)
    {
        return new Matrix42(
            M00 * m.M00 + M01 * m.M10 + M02 * m.M20 + M03 * m.M30, M00 * m.M01 + M01 * m.M11 + M02 * m.M21 + M03 * m.M31,
            M00 * m.M02 + M01 * m.M12 + M02 * m.M22 + M03 * m.M32, M00 * m.M03 + M01 * m.M13 + M02 * m.M23 + M03 * m.M33,
            M10 * m.M00 + M11 * m.M10 + M12 * m.M20 + M13 * m.M30, M10 * m.M01 + M11 * m.M11 + M12 * m.M21 + M13 * m.M31,
            M10 * m.M02 + M11 * m.M12 + M12 * m.M22 + M13 * m.M32, M10 * m.M03 + M11 * m.M13 + M12 * m.M23 + M13 * m.M33,
            M20 * m.M00 + M21 * m.M10 + M22 * m.M20 + M23 * m.M30, M20 * m.M01 + M21 * m.M11 + M22 * m.M21 + M23 * m.M31,
            M20 * m.M02 + M21 * m.M12 + M22 * m.M22 + M23 * m.M32, M20 * m.M03 + M21 * m.M13 + M22 * m.M23 + M23 * m.M33,
            M30 * m.M00 + M31 * m.M10 + M32 * m.M20 + M33 * m.M30, M30 * m.M01 + M31 * m.M11 + M32 * m.M21 + M33 * m.M31,
            M30 * m.M02 + M31 * m.M12 + M32 * m.M22 + M33 * m.M32, M30 * m.M03 + M31 * m.M13 + M32 * m.M23 + M33 * m.M33);
    }

    /// <summary>The point transformed with the perspective divide.</summary>
    public Vector3 TransformPoint(Vector3 p)
    {
        double w = M30 * p.X + M31 * p.Y + M32 * p.Z + M33;
        return new Vector3((M00 * p.X + M01 * p.Y + M02 * p.Z + M03) / w, (M10 * p.X + M11 * p.Y + M12 * p.Z + M13) / w, (M20 * p.X + M21 * p.Y + M22 * p.Z + M23) / w);
    }

    public bool Equals(Matrix42 o) => GetRow(0).Equals(o.GetRow(0)) && GetRow(1).Equals(o.GetRow(1)) && GetRow(2).Equals(o.GetRow(2)) && GetRow(3).Equals(o.GetRow(3));
    public override bool Equals(object obj) => obj is Matrix42 m && Equals(m);
    public override int GetHashCode() => HashCode.Combine(GetRow(0), GetRow(1), GetRow(2), GetRow(3));
}
