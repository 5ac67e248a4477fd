internal partial struct Matrix42
{
    /// <summary>The identity moved by the offset.</summary>
    public static Matrix42 FromTranslation(Vector3 offset)
        => new Matrix42(1d, 0d, 0d, offset.X, 0d, 1d, 0d, offset.Y, 0d, 0d, 1d, offset.Z, 0d, 0d, 0d, 1d);

    /// <summary>This matrix with its upper-left 3x3 part taken from linear.</summary>
    public Matrix42 WithLinear(Matrix42 linear)
        => new Matrix42(linear.M00, linear.M01, linear.M02, M03, linear.M10, linear.M11, linear.M12, M13, linear.M20, linear.M21, linear.M22, M23, M30, M31, M32, M33);

    /// <summary>This matrix with its upper-left 3x3 part taken from linear.</summary>
    public Matrix42 WithLinear(AffineMatrix linear)
        => new Matrix42(linear.M00, linear.M01, linear.M02, M03, linear.M10, linear.M11, linear.M12, M13, linear.M20, linear.M21, linear.M22, M23, M30, M31, M32, M33);
}
