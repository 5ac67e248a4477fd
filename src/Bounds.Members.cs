/// <summary>An oriented box, kept as the matrix that maps the unit cube centred on the origin to it.</summary>
internal partial struct Bounds
{
    /// <summary>A box of zero size at the origin (the zero matrix).</summary>
    public static readonly Bounds Empty = default(Bounds);

    public readonly Matrix42 Matrix;

    private Bounds(Matrix42 matrix)
    {
        Matrix = matrix;
    }

    public static Bounds FromMatrix(Matrix42 matrix) => new Bounds(matrix);

    public Vector3 Center => Matrix.Transform(Vector3.Zero, 1d);
}

internal partial struct Bounds
{
    /// <summary>Corner i of the box: bits 0, 1 and 2 of i pick the +X, +Y and +Z side of the unit cube.</summary>
    public Vector3 GetCorner(int i)
        => Matrix.Transform(new Vector3((i & 1) != 0 ? 0.5 : -0.5, (i & 2) != 0 ? 0.5 : -0.5, (i & 4) != 0 ? 0.5 : -0.5), 1d);
}

internal partial struct Bounds
{
    /// <summary>The box moved by the matrix: m applied after the box's own matrix.</summary>
    public Bounds Transform(Matrix42 m) => new Bounds(m.Multiply(Matrix));
}
