/// <summary>
/// A 3x3 matrix applied to column vectors (x, y, 1): Mrc is row r, column c, so M02 and M12 hold the
/// translation.
/// </summary>
internal partial struct AffineMatrix
{
    public readonly float M00, M01, M02;
    public readonly float M10, M11, M12;
    public readonly float M20, M21, M22;

    public static readonly AffineMatrix Identity = Scaling(1f, 1f, 1f);

    public AffineMatrix(float m00, float m01, float m02, float m10, float m11, float m12, float m20, float m21, float m22)
    {
        M00 = m00; M01 = m01; M02 = m02;
        M10 = m10; M11 = m11; M12 = m12;
        M20 = m20; M21 = m21; M22 = m22;
    }

    public static AffineMatrix Translation(float x, float y)
    {
        return new AffineMatrix(1f, 0f, x, 0f, 1f, y, 0f, 0f, 1f);
    }

    public static AffineMatrix Scaling(float x, float y, float z)
    {
        return new AffineMatrix(x, 0f, 0f, 0f, y, 0f, 0f, 0f, z);
    }

    /// <summary>This matrix times other: the result applies other first, then this.</summary>
    public AffineMatrix Multiply(AffineMatrix other)
    {
        return new AffineMatrix(
            M00 * other.M00 + M01 * other.M10 + M02 * other.M20, M00 * other.M01 + M01 * other.M11 + M02 * other.M21, M00 * other.M02 + M01 * other.M12 + M02 * other.M22,
            M10 * other.M00 + M11 * other.M10 + M12 * other.M20, M10 * other.M01 + M11 * other.M11 + M12 * other.M21, M10 * other.M02 + M11 * other.M12 + M12 * other.M22,
            M20 * other.M00 + M21 * other.M10 + M22 * other.M20, M20 * other.M01 + M21 * other.M11 + M22 * other.M21, M20 * other.M02 + M21 * other.M12 + M22 * other.M22);
    }
}

internal partial struct AffineMatrix
{
    /// <summary>The translation by the given offset.</summary>
    public static AffineMatrix Translate(Vector2f offset) => Translation(offset.X, offset.Y);

    /// <summary>This matrix times other: points go through other first, then this.</summary>
    public AffineMatrix Transform(AffineMatrix other) => Multiply(other);
}
