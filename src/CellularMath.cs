using System;

/// <summary>
/// Noise functions of 3D space: gradient (Perlin) noise and its gradient, simplex noise, and
/// cellular (Worley) noise, whose DensityN gives the distances to the N nearest feature points.
/// All are deterministic: they hash the integer lattice through one fixed permutation.
/// </summary>
internal static class CellularMath
{
    private static readonly int[] Permutation = CreatePermutation();

    private static readonly int[,] Gradients =
    {
        { 1, 1, 0 }, { -1, 1, 0 }, { 1, -1, 0 }, { -1, -1, 0 }, { 1, 0, 1 }, { -1, 0, 1 },
        { 1, 0, -1 }, { -1, 0, -1 }, { 0, 1, 1 }, { 0, -1, 1 }, { 0, 1, -1 }, { 0, -1, -1 }
    };

    /// <summary>0..255 shuffled by a fixed linear congruential sequence, repeated once.</summary>
    private static int[] CreatePermutation()
    {
        int[] p = new int[512];
        for (int i = 0; i < 256; i++)
            p[i] = i;
        uint state = 0x9E3779B9u;
        for (int i = 255; i > 0; i--)
        {
            state = state * 1664525u + 1013904223u;
            int j = (int)((state >> 8) % (uint)(i + 1));
            (p[i], p[j]) = (p[j], p[i]);
        }
        for (int i = 0; i < 256; i++)
            p[i + 256] = p[i];
        return p;
    }

    private static int Hash(int x, int y, int z) => Permutation[Permutation[Permutation[x & 255] + (y & 255)] + (z & 255)];

    private static double Dot(int gradient, double x, double y, double z) => Gradients[gradient, 0] * x + Gradients[gradient, 1] * y + Gradients[gradient, 2] * z;

    private static double Fade(double t) => t * t * t * (t * (t * 6.0 - 15.0) + 10.0);

    private static double Lerp(double t, double a, double b) => a + t * (b - a);

    /// <summary>Gradient noise, about -1..1, zero at lattice points.</summary>
    public static double Perlin(double x, double y, double z)
    {
        int ix = (int)Math.Floor(x), iy = (int)Math.Floor(y), iz = (int)Math.Floor(z);
        x -= ix;
        y -= iy;
        z -= iz;
        double u = Fade(x), v = Fade(y), w = Fade(z);
        double Corner(int dx, int dy, int dz) => Dot(Hash(ix + dx, iy + dy, iz + dz) % 12, x - dx, y - dy, z - dz);
        return Lerp(w,
            Lerp(v, Lerp(u, Corner(0, 0, 0), Corner(1, 0, 0)), Lerp(u, Corner(0, 1, 0), Corner(1, 1, 0))),
            Lerp(v, Lerp(u, Corner(0, 0, 1), Corner(1, 0, 1)), Lerp(u, Corner(0, 1, 1), Corner(1, 1, 1))));
    }

    /// <summary>The gradient of <see cref="Perlin"/> at the point, by central differences.</summary>
    public static Vector3 Gradient(double x, double y, double z)
    {
        const double h = 1e-4;
        return new Vector3(
            (Perlin(x + h, y, z) - Perlin(x - h, y, z)) / (2 * h),
            (Perlin(x, y + h, z) - Perlin(x, y - h, z)) / (2 * h),
            (Perlin(x, y, z + h) - Perlin(x, y, z - h)) / (2 * h));
    }

    /// <summary>Simplex noise, about -1..1.</summary>
    public static double Simplex(double x, double y, double z)
    {
        const double skew = 1.0 / 3.0, unskew = 1.0 / 6.0;
        double s = (x + y + z) * skew;
        int i = (int)Math.Floor(x + s), j = (int)Math.Floor(y + s), k = (int)Math.Floor(z + s);
        double t = (i + j + k) * unskew;
        double x0 = x - (i - t), y0 = y - (j - t), z0 = z - (k - t);
        int i1, j1, k1, i2, j2, k2;
        if (x0 >= y0)
        {
            if (y0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
            else if (x0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 0; k2 = 1; }
            else { i1 = 0; j1 = 0; k1 = 1; i2 = 1; j2 = 0; k2 = 1; }
        }
        else
        {
            if (y0 < z0) { i1 = 0; j1 = 0; k1 = 1; i2 = 0; j2 = 1; k2 = 1; }
            else if (x0 < z0) { i1 = 0; j1 = 1; k1 = 0; i2 = 0; j2 = 1; k2 = 1; }
            else { i1 = 0; j1 = 1; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
        }
        double Corner(int di, int dj, int dk, double cx, double cy, double cz)
        {
            double falloff = 0.6 - cx * cx - cy * cy - cz * cz;
            if (falloff < 0)
                return 0.0;
            falloff *= falloff;
            return falloff * falloff * Dot(Hash(i + di, j + dj, k + dk) % 12, cx, cy, cz);
        }
        double n = Corner(0, 0, 0, x0, y0, z0)
            + Corner(i1, j1, k1, x0 - i1 + unskew, y0 - j1 + unskew, z0 - k1 + unskew)
            + Corner(i2, j2, k2, x0 - i2 + 2 * unskew, y0 - j2 + 2 * unskew, z0 - k2 + 2 * unskew)
            + Corner(1, 1, 1, x0 - 1 + 3 * unskew, y0 - 1 + 3 * unskew, z0 - 1 + 3 * unskew);
        return 32.0 * n;
    }

    /// <summary>The distances to the nearest feature points (one per lattice cell), ascending.</summary>
    private static void Nearest(double x, double y, double z, double[] nearest)
    {
        for (int n = 0; n < nearest.Length; n++)
            nearest[n] = double.MaxValue;
        int ix = (int)Math.Floor(x), iy = (int)Math.Floor(y), iz = (int)Math.Floor(z);
        for (int dz = -1; dz <= 1; dz++)
        for (int dy = -1; dy <= 1; dy++)
        for (int dx = -1; dx <= 1; dx++)
        {
            int cx = ix + dx, cy = iy + dy, cz = iz + dz;
            int h = Hash(cx, cy, cz);
            double px = cx + Permutation[h] / 255.0 - x;
            double py = cy + Permutation[h + 1] / 255.0 - y;
            double pz = cz + Permutation[h + 2] / 255.0 - z;
            double d = Math.Sqrt(px * px + py * py + pz * pz);
            for (int n = 0; n < nearest.Length; n++)
            {
                if (d < nearest[n])
                {
                    Array.Copy(nearest, n, nearest, n + 1, nearest.Length - n - 1);
                    nearest[n] = d;
                    break;
                }
            }
        }
    }

    public static double Density1(double x, double y, double z)
    {
        double[] d = new double[1];
        Nearest(x, y, z, d);
        return d[0];
    }

    public static Point2 Density2(double x, double y, double z)
    {
        double[] d = new double[2];
        Nearest(x, y, z, d);
        return new Point2(d[0], d[1]);
    }

    public static Vector3 Density3(double x, double y, double z)
    {
        double[] d = new double[3];
        Nearest(x, y, z, d);
        return new Vector3(d[0], d[1], d[2]);
    }

    public static DoubleVector4 Density4(double x, double y, double z)
    {
        double[] d = new double[4];
        Nearest(x, y, z, d);
        return new DoubleVector4(d[0], d[1], d[2], d[3]);
    }
}
