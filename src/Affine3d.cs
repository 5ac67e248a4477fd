/*
 * Holds a transform as a 3x3 linear part, a uniform scale and an offset, and maps a point p to
 * Linear·(Scale·p) + Offset. Decompose builds one from a Matrix42: the upper-left 3x3 block is
 * split into unit-length columns plus the mean of their lengths, and the fourth column becomes the
 * offset. ToMatrix and Inverse convert back to Matrix42 form. The point, length, circle and bounds
 * methods only read the three readonly fields and return new values.
 */
using System;

#pragma warning disable 1591

/// <summary>
/// An affine transformation made of a linear part, a uniform scale and an offset.
/// </summary>
[Tag]
[Flag]
[Inline]
internal partial struct Affine3d : IEquatable<Affine3d>
{
    #region Public Fields

    /// <summary>
    /// The 3x3 part, applied after Scale; Decompose fills it with unit-length columns.
    /// </summary>
    public readonly Matrix3 Linear;

    /// <summary>
    /// Uniform factor applied to points and lengths before Linear; the inverse methods divide by
    /// it, so a zero Scale gives infinite or NaN results.
    /// </summary>
    public readonly double Scale;

    /// <summary>
    /// Translation that TransformPoint adds last and InverseTransformPoint subtracts first;
    /// directions ignore it.
    /// </summary>
    public readonly Vector3 Offset;

    #endregion

    #region Static Creators

    /// <summary>
    /// Splits the given matrix into normalized linear part, average scale and offset.
    /// </summary>
    [HotPath]
    [Factory]
    public static Affine3d Decompose(Matrix42 matrix)
    {
        // Each per-axis scale is the length of one column of the upper-left 3x3 block.
        double scaleX = GeometryUtil.Length(matrix.M00, matrix.M10, matrix.M20);
        double scaleY = GeometryUtil.Length(matrix.M01, matrix.M11, matrix.M21);
        double scaleZ = GeometryUtil.Length(matrix.M02, matrix.M12, matrix.M22);
        // Dividing each column by its own length leaves unit columns; a zero-length column gives
        // infinite or NaN entries.
        Matrix3 linear = new Matrix3(
            matrix.M00 / scaleX, matrix.M01 / scaleY, matrix.M02 / scaleZ,
            matrix.M10 / scaleX, matrix.M11 / scaleY, matrix.M12 / scaleZ,
            matrix.M20 / scaleX, matrix.M21 / scaleY, matrix.M22 / scaleZ);
        // Averaging the three lengths drops non-uniform scale: columns (2,0,0), (0,2,0) and
        // (0,0,5) give identity Linear and Scale 3, so ToMatrix later returns a diagonal of 3s.
        return new Affine3d(new Vector3(matrix.M03, matrix.M13, matrix.M23), linear, (scaleX + scaleY + scaleZ) / 3d);
    }

    /// <summary>
    /// Decomposes the given matrix and returns the part that the decomposition
    /// does not represent.
    /// </summary>
    [HotPath]
    [Factory]
    public static Affine3d DecomposeWithInverse(Matrix42 matrix, out Matrix42 residual)
    {
        Affine3d affine = Decompose(matrix);
        // A bottom row of 0, 0, 0, 1 marks a plain affine matrix, and only then is the residual
        // built from 3x3 blocks.
        if (matrix.GetRow(3).Equals(0d, 0d, 0d, 1d))
        {
            Matrix3 m = affine.Linear;
            double c00 = m.M11 * m.M22 - m.M12 * m.M21;
            double c01 = m.M02 * m.M21 - m.M01 * m.M22;
            double c02 = m.M01 * m.M12 - m.M02 * m.M11;
            // Expanding along the first column gives det(Linear); multiplying it by Scale makes
            // the matrix below the inverse of Scale·Linear, which is Linear's inverse divided by
            // Scale.
            double determinant = (m.M00 * c00 + m.M10 * c01 + m.M20 * c02) * affine.Scale;
            Matrix3 inverse = new Matrix3(
                c00 / determinant,
                c01 / determinant,
                c02 / determinant,
                (m.M12 * m.M20 - m.M10 * m.M22) / determinant,
                (m.M00 * m.M22 - m.M02 * m.M20) / determinant,
                (m.M02 * m.M10 - m.M00 * m.M12) / determinant,
                (m.M10 * m.M21 - m.M11 * m.M20) / determinant,
                (m.M01 * m.M20 - m.M00 * m.M21) / determinant,
                (m.M00 * m.M11 - m.M01 * m.M10) / determinant);
            // The residual is that inverse times what MatrixCodec.GetLinear takes from the input,
            // turned back into a Matrix42.
            residual = MatrixCodec.ToMatrix42(inverse.Multiply(MatrixCodec.GetLinear(matrix)));
        }
        else
        {
            // With any other bottom row, the residual is the full inverse of the decomposed
            // transform times the whole input.
            residual = affine.Inverse().Multiply(matrix);
        }
        return affine;
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Parts a constructor doesn't take stay at identity: Linear identity, Offset zero, Scale 1.
    /// </summary>
    public Affine3d(Vector3 offset)
    {
        Linear = Matrix3.Identity;
        Offset = offset;
        Scale = 1d;
    }

    public Affine3d(Matrix3 linear)
    {
        Linear = linear;
        Offset = Vector3.Zero;
        Scale = 1d;
    }

    public Affine3d(Vector3 offset, Matrix3 linear)
    {
        Linear = linear;
        Offset = offset;
        Scale = 1d;
    }

    public Affine3d(Vector3 offset, Matrix3 linear, double scale)
    {
        Linear = linear;
        Offset = offset;
        Scale = scale;
    }

    #endregion

    #region Transformations

    /// <summary>
    /// Returns a copy with the scale multiplied by the given factor.
    /// </summary>
    [HotPath]
    public Affine3d Scaled(double factor)
    {
        return new Affine3d(Offset, Linear, Scale * factor);
    }

    /// <summary>
    /// Scale·Linear fills the upper-left block and Offset the fourth column, the same cells
    /// Decompose reads.
    /// </summary>
    [HotPath]
    public Matrix42 ToMatrix()
    {
        return new Matrix42(
            Scale * Linear.M00, Scale * Linear.M01, Scale * Linear.M02, Offset.X,
            Scale * Linear.M10, Scale * Linear.M11, Scale * Linear.M12, Offset.Y,
            Scale * Linear.M20, Scale * Linear.M21, Scale * Linear.M22, Offset.Z,
            0d, 0d, 0d, 1d);
    }

    /// <summary>
    /// Returns the inverse of this transformation as a matrix.
    /// </summary>
    [HotPath]
    public Matrix42 Inverse()
    {
        // Inverts the scaled block Scale·Linear, so the result undoes Scale as well as Linear.
        double m00 = Scale * Linear.M00;
        double m01 = Scale * Linear.M01;
        double m02 = Scale * Linear.M02;
        double m10 = Scale * Linear.M10;
        double m11 = Scale * Linear.M11;
        double m12 = Scale * Linear.M12;
        double m20 = Scale * Linear.M20;
        double m21 = Scale * Linear.M21;
        double m22 = Scale * Linear.M22;
        double xy = m02 * Offset.Y - m12 * Offset.X;
        double xz = m02 * Offset.Z - m22 * Offset.X;
        double yz = m12 * Offset.Z - m22 * Offset.Y;
        // These cofactors form the inverse's first row and, weighted by m00, m10 and m20, the
        // determinant.
        double c00 = m11 * m22 - m21 * m12;
        double c01 = -m01 * m22 + m21 * m02;
        double c02 = m01 * m12 - m11 * m02;
        // A singular block, for example with Scale 0, makes this reciprocal infinite and the
        // result infinite or NaN.
        double inverseDeterminant = 1d / (m00 * c00 + m10 * c01 + m20 * c02);
        return new Matrix42(
            c00 * inverseDeterminant,
            c01 * inverseDeterminant,
            c02 * inverseDeterminant,
            (-m01 * yz + m11 * xz - m21 * xy) * inverseDeterminant,
            (m20 * m12 - m10 * m22) * inverseDeterminant,
            (m00 * m22 - m20 * m02) * inverseDeterminant,
            (m10 * m02 - m00 * m12) * inverseDeterminant,
            (m00 * yz - m10 * xz + m20 * xy) * inverseDeterminant,
            (m10 * m21 - m20 * m11) * inverseDeterminant,
            (m20 * m01 - m00 * m21) * inverseDeterminant,
            (m00 * m11 - m10 * m01) * inverseDeterminant,
            (m10 * (m01 * Offset.Z - m21 * Offset.X) - m00 * (m11 * Offset.Z - m21 * Offset.Y) - m20 * (m01 * Offset.Y - m11 * Offset.X)) * inverseDeterminant,
            0d, 0d, 0d, 1d);
    }

    /// <summary>
    /// Returns the bounds of the eight transformed corners of the given bounds.
    /// </summary>
    [HotPath]
    public Bounds32 TransformBounds(Bounds32 bounds)
    {
        // Starting from Bounds32.Inverted lets the first Expand take the first corner as it is.
        // All eight corners are needed because a rotated box can have its extremes at any corner.
        Bounds32 result = Bounds32.Inverted;
        result = result.Expand(this.TransformPoint(bounds.MinX, bounds.MinY, bounds.MinZ));
        result = result.Expand(this.TransformPoint(bounds.MinX, bounds.MinY, bounds.MaxZ));
        result = result.Expand(this.TransformPoint(bounds.MinX, bounds.MaxY, bounds.MinZ));
        result = result.Expand(this.TransformPoint(bounds.MinX, bounds.MaxY, bounds.MaxZ));
        result = result.Expand(this.TransformPoint(bounds.MaxX, bounds.MinY, bounds.MinZ));
        result = result.Expand(this.TransformPoint(bounds.MaxX, bounds.MinY, bounds.MaxZ));
        result = result.Expand(this.TransformPoint(bounds.MaxX, bounds.MaxY, bounds.MinZ));
        result = result.Expand(this.TransformPoint(bounds.MaxX, bounds.MaxY, bounds.MaxZ));
        return result;
    }

    [HotPath]
    public Vector3 TransformPoint(Vector3 point)
    {
        return this.TransformPoint(point.X, point.Y, point.Z);
    }

    [HotPath]
    public Vector3 TransformPoint(double x, double y, double z)
    {
        // Scale comes before Linear: with Scale 2, identity Linear and Offset (1, 0, 0), the point
        // (1, 1, 1) maps to (3, 2, 2).
        x *= Scale;
        y *= Scale;
        z *= Scale;
        return new Vector3(
            Linear.M00 * x + Linear.M01 * y + Linear.M02 * z + Offset.X,
            Linear.M10 * x + Linear.M11 * y + Linear.M12 * z + Offset.Y,
            Linear.M20 * x + Linear.M21 * y + Linear.M22 * z + Offset.Z);
    }

    [HotPath]
    public Vector3 InverseTransformPoint(double x, double y, double z)
    {
        // Subtracts Offset, multiplies by the transpose of Linear, then divides by Scale. The
        // transpose undoes Linear when Linear is orthonormal, so (3, 2, 2) returns to (1, 1, 1) in
        // the example above.
        x -= Offset.X;
        y -= Offset.Y;
        z -= Offset.Z;
        return new Vector3(
            (Linear.M00 * x + Linear.M10 * y + Linear.M20 * z) / Scale,
            (Linear.M01 * x + Linear.M11 * y + Linear.M21 * z) / Scale,
            (Linear.M02 * x + Linear.M12 * y + Linear.M22 * z) / Scale);
    }

    [HotPath]
    public Vector3 InverseTransformPoint(Vector3 point)
    {
        return InverseTransformPoint(point.X, point.Y, point.Z);
    }

    [HotPath]
    public Interval TransformInterval(Interval interval)
    {
        return Interval.Of(ScaleLength(interval.Upper), ScaleLength(interval.Lower));
    }

    [HotPath]
    public Box TransformBox(Box box)
    {
        return Box.Create(InverseTransformPoint(box.Center), TransformDirection(box.Extent));
    }

    [HotPath]
    public double ScaleLength(double length)
    {
        // Lengths take only Scale, e.g. Scale 3 turns 2 into 6.
        return length * Scale;
    }

    [HotPath]
    public double UnscaleLength(double length)
    {
        // With Scale 0 this yields infinity, or NaN for a zero length.
        return length / Scale;
    }

    [HotPath]
    public Bounds3 TransformCircle(Bounds3 circle)
    {
        // The centre moves like a point while the radius takes only the uniform Scale.
        return new Bounds3(this.TransformPoint(circle.Center), ScaleLength(circle.Radius));
    }

    [HotPath]
    public Bounds3 InverseTransformCircle(Bounds3 circle)
    {
        return new Bounds3(InverseTransformPoint(circle.Center), UnscaleLength(circle.Radius));
    }

    [HotPath]
    public Vector3 InverseTransformDirection(Vector3 direction)
    {
        return InverseTransformDirection(direction.X, direction.Y, direction.Z);
    }

    [HotPath]
    public Vector3 InverseTransformDirection(double x, double y, double z)
    {
        return new Vector3(
            (Linear.M00 * x + Linear.M01 * y + Linear.M02 * z) / Scale,
            (Linear.M10 * x + Linear.M11 * y + Linear.M12 * z) / Scale,
            (Linear.M20 * x + Linear.M21 * y + Linear.M22 * z) / Scale);
    }

    [HotPath]
    public Vector3 TransformDirection(Vector3 direction)
    {
        return TransformDirection(direction.X, direction.Y, direction.Z);
    }

    [HotPath]
    public Vector3 TransformDirection(double x, double y, double z)
    {
        x *= Scale;
        y *= Scale;
        z *= Scale;
        return new Vector3(
            Linear.M00 * x + Linear.M10 * y + Linear.M20 * z,
            Linear.M01 * x + Linear.M11 * y + Linear.M21 * z,
            Linear.M02 * x + Linear.M12 * y + Linear.M22 * z);
    }

    #endregion

    #region Static readonly members

    /// <summary>
    /// The identity transformation.
    /// </summary>
    public static readonly Affine3d Identity = new Affine3d(new Vector3(0d, 0d, 0d), new Matrix3(1d, 0d, 0d, 0d, 1d, 0d, 0d, 0d, 1d), 1d);

    #endregion
}
