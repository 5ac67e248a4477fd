using System;

/// <summary>Conversions between the matrix types.</summary>
internal static partial class MatrixCodec
{
    /// <summary>The config form of a Matrix3.</summary>
    public static readonly Matrix3Descriptor Default = new Matrix3Descriptor();

    public static IBinder<Matrix3> Descriptor => Default;

    /// <summary>The config form of a Matrix42 (4x4, double precision).</summary>
    public static readonly IBinder<Matrix42> ArrayDescriptor = new Matrix42Descriptor();

    public static readonly LogChannel Log = LogFactory.GetChannel("Tinman.Core.Math.Matrix");

    /// <summary>The matrix in single precision.</summary>
    public static BlendMode Encode(Matrix42 m)
    {
        return new BlendMode(
            (float)m.M00, (float)m.M01, (float)m.M02, (float)m.M03,
            (float)m.M10, (float)m.M11, (float)m.M12, (float)m.M13,
            (float)m.M20, (float)m.M21, (float)m.M22, (float)m.M23,
            (float)m.M30, (float)m.M31, (float)m.M32, (float)m.M33);
    }

    /// <summary>The 3x3 matrix in single precision.</summary>
    public static AffineMatrix Encode(Matrix3 m)
    {
        return new AffineMatrix((float)m.M00, (float)m.M01, (float)m.M02, (float)m.M10, (float)m.M11, (float)m.M12, (float)m.M20, (float)m.M21, (float)m.M22);
    }

    public static Matrix42 Decode(BlendMode m)
    {
        return new Matrix42(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24, m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44);
    }

    /// <summary>The upper-left 3x3 block.</summary>
    public static Matrix3 GetLinear(Matrix42 m) => new Matrix3(m.M00, m.M01, m.M02, m.M10, m.M11, m.M12, m.M20, m.M21, m.M22);

    /// <summary>The linear map as a 4x4 matrix without translation.</summary>
    public static Matrix42 ToMatrix42(Matrix3 m) => new Matrix42(m.M00, m.M01, m.M02, 0.0, m.M10, m.M11, m.M12, 0.0, m.M20, m.M21, m.M22, 0.0, 0.0, 0.0, 0.0, 1.0);

    /// <summary>Same as <see cref="Encode(Matrix3)"/>: the linear map in single precision.</summary>
    public static AffineMatrix ToAffine(Matrix3 m) => Encode(m);

    /// <summary>Same as <see cref="Encode(Matrix42)"/>: the viewport bounds in single precision.</summary>
    public static BlendMode FromBounds(Matrix42 m) => Encode(m);

    /// <summary>The 2x2 linear map as a 2D affine matrix without translation.</summary>
    public static AffineMatrix ToTransform2d(Matrix4 m) => new AffineMatrix(m.M00, m.M01, 0f, m.M10, m.M11, 0f, 0f, 0f, 1f);
}
