internal partial struct BlendMode
{
    /// <summary>The matrix times the column vector v: component i is row i dotted with v.</summary>
    public FloatVector4 Transform(FloatVector4 v) => new FloatVector4(
        M11 * v.X + M12 * v.Y + M13 * v.Z + M14 * v.W,
        M21 * v.X + M22 * v.Y + M23 * v.Z + M24 * v.W,
        M31 * v.X + M32 * v.Y + M33 * v.Z + M34 * v.W,
        M41 * v.X + M42 * v.Y + M43 * v.Z + M44 * v.W);

    /// <summary>The inverse by Gauss-Jordan elimination with partial pivoting; a singular matrix gives all zeros.</summary>
    public BlendMode Inverse
    {
        get
        {
            double[,] a = { { M11, M12, M13, M14 }, { M21, M22, M23, M24 }, { M31, M32, M33, M34 }, { M41, M42, M43, M44 } };
            double[,] r = { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } };
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int i = c + 1; i < 4; i++)
                {
                    if (MathUtil.Abs(a[i, c]) > MathUtil.Abs(a[p, c]))
                        p = i;
                }
                if (a[p, c] == 0.0)
                    return default(BlendMode);
                for (int j = 0; j < 4; j++)
                {
                    double t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t;
                    t = r[c, j]; r[c, j] = r[p, j]; r[p, j] = t;
                }
                double d = 1.0 / a[c, c];
                for (int j = 0; j < 4; j++)
                {
                    a[c, j] *= d;
                    r[c, j] *= d;
                }
                for (int i = 0; i < 4; i++)
                {
                    if (i == c || a[i, c] == 0.0)
                        continue;
                    double f = a[i, c];
                    for (int j = 0; j < 4; j++)
                    {
                        a[i, j] -= f * a[c, j];
                        r[i, j] -= f * r[c, j];
                    }
                }
            }
            return new BlendMode(
                (float)r[0, 0], (float)r[0, 1], (float)r[0, 2], (float)r[0, 3],
                (float)r[1, 0], (float)r[1, 1], (float)r[1, 2], (float)r[1, 3],
                (float)r[2, 0], (float)r[2, 1], (float)r[2, 2], (float)r[2, 3],
                (float)r[3, 0], (float)r[3, 1], (float)r[3, 2], (float)r[3, 3]);
        }
    }
}
