using System;

internal partial struct Matrix42
{
    /// <summary>A scaling matrix with the given diagonal.</summary>
    public static Matrix42 Create(double sx, double sy, double sz, double sw)
    {
        return new Matrix42(sx, 0.0, 0.0, 0.0, 0.0, sy, 0.0, 0.0, 0.0, 0.0, sz, 0.0, 0.0, 0.0, 0.0, sw);
    }

    public Matrix42 Transposed => new Matrix42(M00, M10, M20, M30, M01, M11, M21, M31, M02, M12, M22, M32, M03, M13, M23, M33);

    public double Determinant
    {
        get
        {
            double s0 = M00 * M11 - M10 * M01, s1 = M00 * M12 - M10 * M02, s2 = M00 * M13 - M10 * M03;
            double s3 = M01 * M12 - M11 * M02, s4 = M01 * M13 - M11 * M03, s5 = M02 * M13 - M12 * M03;
            double c5 = M22 * M33 - M32 * M23, c4 = M21 * M33 - M31 * M23, c3 = M21 * M32 - M31 * M22;
            double c2 = M20 * M33 - M30 * M23, c1 = M20 * M32 - M30 * M22, c0 = M20 * M31 - M30 * M21;
            return s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
        }
    }

    /// <summary>The inverse (by cofactors); a singular matrix gives non-finite entries.</summary>
    public Matrix42 Inverted
    {
        get
        {
            double s0 = M00 * M11 - M10 * M01, s1 = M00 * M12 - M10 * M02, s2 = M00 * M13 - M10 * M03;
            double s3 = M01 * M12 - M11 * M02, s4 = M01 * M13 - M11 * M03, s5 = M02 * M13 - M12 * M03;
            double c5 = M22 * M33 - M32 * M23, c4 = M21 * M33 - M31 * M23, c3 = M21 * M32 - M31 * M22;
            double c2 = M20 * M33 - M30 * M23, c1 = M20 * M32 - M30 * M22, c0 = M20 * M31 - M30 * M21;
            double inv = 1.0 / (s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0);
            return new Matrix42(
                (M11 * c5 - M12 * c4 + M13 * c3) * inv, (-M01 * c5 + M02 * c4 - M03 * c3) * inv,
                (M31 * s5 - M32 * s4 + M33 * s3) * inv, (-M21 * s5 + M22 * s4 - M23 * s3) * inv,
                (-M10 * c5 + M12 * c2 - M13 * c1) * inv, (M00 * c5 - M02 * c2 + M03 * c1) * inv,
                (-M30 * s5 + M32 * s2 - M33 * s1) * inv, (M20 * s5 - M22 * s2 + M23 * s1) * inv,
                (M10 * c4 - M11 * c2 + M13 * c0) * inv, (-M00 * c4 + M01 * c2 - M03 * c0) * inv,
                (M30 * s4 - M31 * s2 + M33 * s0) * inv, (-M20 * s4 + M21 * s2 - M23 * s0) * inv,
                (-M10 * c3 + M11 * c1 - M12 * c0) * inv, (M00 * c3 - M01 * c1 + M02 * c0) * inv,
                (-M30 * s3 + M31 * s1 - M32 * s0) * inv, (M20 * s3 - M21 * s1 + M22 * s0) * inv);
        }
    }

    public Matrix42 Inverse => Inverted;

    /// <summary>The point (x, y, z) with weight w through the matrix, without the perspective divide.</summary>
    public Vector3 Transform(Vector3 p, double w)
        => new Vector3(M00 * p.X + M01 * p.Y + M02 * p.Z + M03 * w, M10 * p.X + M11 * p.Y + M12 * p.Z + M13 * w, M20 * p.X + M21 * p.Y + M22 * p.Z + M23 * w);
}
