/// <summary>A plane as the coefficients of A x + B y + C z + D = 0; (A, B, C) is its normal.</summary>
internal partial struct Plane
{
    public double A, B, C, D;

    public Plane(double a, double b, double c, double d)
    {
        A = a; B = b; C = c; D = d;
    }

    public Vector3 Normal => new Vector3(A, B, C);

    /// <summary>The plane with the given normal and offset: normal · p + offset = 0.</summary>
    public static Plane FromNormal(Vector3 normal, double offset) => new Plane(normal.X, normal.Y, normal.Z, offset);

    /// <summary>The plane carried along when every point p goes to matrix · p (coefficients times the inverse).</summary>
    public Plane Transform(Matrix42 matrix)
    {
        Matrix42 n = matrix.Inverted;
        return new Plane(A * n.M00 + B * n.M10 + C * n.M20 + D * n.M30, A * n.M01 + B * n.M11 + C * n.M21 + D * n.M31,
            A * n.M02 + B * n.M12 + C * n.M22 + D * n.M32, A * n.M03 + B * n.M13 + C * n.M23 + D * n.M33);
    }
}

internal partial struct Plane
{
    /// <summary>The plane A x + B y + C z + D = 0 scaled to a unit normal, so DistanceTo gives true distances.</summary>
    public static Plane Create(double a, double b, double c, double d)
    {
        double length = MathUtil.Sqrt(a * a + b * b + c * c);
        return length > 0.0 ? new Plane(a / length, b / length, c / length, d / length) : new Plane(a, b, c, d);
    }

    /// <summary>The signed distance of the point (positive on the normal's side).</summary>
    public double DistanceTo(Vector3 point) => Distance(point);
}
