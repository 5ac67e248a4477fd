using System;

/// <summary>A 2x2 matrix of floats, row-major: Mrc is row r, column c, applied to column vectors.</summary>
internal partial struct Matrix4 : IEquatable<Matrix4>
{
    public static readonly Matrix4 Identity = new Matrix4(1f, 0f, 0f, 1f);

    public float M00, M01;
    public float M10, M11;

    public Matrix4(float m00, float m01, float m10, float m11)
    {
        M00 = m00; M01 = m01;
        M10 = m10; M11 = m11;
    }

    public bool Equals(Matrix4 other) => M00 == other.M00 && M01 == other.M01 && M10 == other.M10 && M11 == other.M11;
    public override bool Equals(object obj) => obj is Matrix4 m && Equals(m);
    public override int GetHashCode() => HashCode.Combine(M00, M01, M10, M11);
}
