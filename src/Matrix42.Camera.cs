using System;

internal partial struct Matrix42
{
    /// <summary>The point with weight <paramref name="w"/> through the matrix (1 for a point, 0 for a direction).</summary>
    public Vector3 TransformPoint(Vector3 p, double w) => Transform(p, w);

    /// <summary>The homogeneous point (x, y, z, w) through the matrix, without the perspective divide.</summary>
    public DoubleVector4 Transform(double x, double y, double z, double w)
        => new DoubleVector4(M00 * x + M01 * y + M02 * z + M03 * w, M10 * x + M11 * y + M12 * z + M13 * w, M20 * x + M21 * y + M22 * z + M23 * w, M30 * x + M31 * y + M32 * z + M33 * w);

    /// <summary>
    /// The pick ray through pixel (x, y) of a width by height viewport, for this inverse of an
    /// eye-centred view projection: it starts on the near plane, offset by the eye position, and has a
    /// unit direction. Row 0 is the top row; with reversed depth the near plane is at depth 1.
    /// </summary>
    public Box Unproject(Vector3 eye, float x, float y, int width, int height, bool reversedDepth)
    {
        double nx = 2.0 * x / width - 1.0;
        double ny = 1.0 - 2.0 * y / height;
        Vector3 near = UnprojectPoint(nx, ny, reversedDepth ? 1.0 : 0.0);
        Vector3 far = UnprojectPoint(nx, ny, reversedDepth ? 0.0 : 1.0);
        Box ray;
        Box.FromSegment(eye.Add(near), eye.Add(far), out ray);
        return ray;
    }

    private Vector3 UnprojectPoint(double x, double y, double z)
    {
        DoubleVector4 p = Transform(x, y, z, 1.0);
        return new Vector3(p.X / p.W, p.Y / p.W, p.Z / p.W);
    }
}
