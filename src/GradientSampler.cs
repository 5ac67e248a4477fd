/// <summary>
/// Computes one weighted sum over a centre element io and four neighbours in three variants: nz is
/// weighted by x + q, pz by y + z, px by y + x and nx by z + q, so each of x, y, q and z feeds two
/// weights. The variants differ only in how they measure each neighbour:
/// MaterialMath.ComputeDistance on longs, Euclidean length between xyz triples, or
/// PackedColor.HsvColorDifference.
/// </summary>
static class GradientSampler
{
    internal static double SumWeightedSamples(
      [ArrayParam]
      long[] hashMap, int io, int px, int nx, int nz, int pz,
      double x, double y, double q, double z)
    {
        long io_raw = hashMap[io];

        // The closing factor equals 1/4080 rather than the 0.25 used by the other two variants.
        return (MaterialMath.ComputeDistance(io_raw, hashMap[nz]) * (x + q) +
                MaterialMath.ComputeDistance(io_raw, hashMap[pz]) * (y + z) +
                MaterialMath.ComputeDistance(io_raw, hashMap[px]) * (y + x) +
                MaterialMath.ComputeDistance(io_raw, hashMap[nx]) * (z + q)) * 0.00024509803921568627;
    }

    internal static double SumWeightedVectors(
      [ArrayParam]
      float[] vertices, int io, int px, int nx, int nz, int pz,
      double x, double y, double q, double z)
    {
        // Indices count vertices, so element i occupies floats 3i to 3i + 2.
        Vector32 io_v = new Vector32(vertices[io * 3], vertices[io * 3 + 1], vertices[io * 3 + 2]);
        int u;

        u = nz * 3;
        double w = io_v.Subtract(vertices[u], vertices[u + 1], vertices[u + 2]).Length * (x + q);

        u = pz * 3;
        double r = io_v.Subtract(vertices[u], vertices[u + 1], vertices[u + 2]).Length * (y + z);

        u = px * 3;
        double e = io_v.Subtract(vertices[u], vertices[u + 1], vertices[u + 2]).Length * (y + x);

        u = nx * 3;
        double v = io_v.Subtract(vertices[u], vertices[u + 1], vertices[u + 2]).Length * (z + q);

        return (w + r + e + v) * 0.25;
    }

    internal static double SumWeightedSamplesFixed(
      [ArrayParam] long[] positions,
      int io, int px, int nx, int nz, int pz,
      double x, double y, double q, double z)
    {
        // Only the centre is converted to HSV, once, and the neighbours are passed as stored.
        long io_dot = PackedColor.ToHsv(positions[io]) ;

        return (PackedColor.HsvColorDifference(io_dot, positions[nz]) * (x + q) +
                PackedColor.HsvColorDifference(io_dot, positions[pz]) * (y + z) +
                PackedColor.HsvColorDifference(io_dot, positions[px]) * (y + x) +
                PackedColor.HsvColorDifference(io_dot, positions[nx]) * (z + q)) * 0.25;
    }
}
