using System;

/// <summary>
/// ＵＶ-coordinate.
/// </summary>
[Tag]
[Flag]
[Inline]
struct CubeDirection : IEquatable<CubeDirection>
{
    /// <summary>
    /// An invalid coordinate without a face.
    /// </summary>
    /// <seealso cref="Origin"/>
    public static readonly CubeDirection Invalid = new CubeDirection(MathUtil.NaN, MathUtil.NaN, Orientation.None);

    /// <summary>
    /// The origin of the default face.
    /// </summary>
    /// <seealso cref="Invalid" />
    public static readonly CubeDirection Origin = new CubeDirection(0d, 0d, Orientation.NegZ);

    /// <summary>
    /// The cubemap face.
    /// </summary>
    public readonly Orientation Face;

    /// <summary>
    /// The Ｕ-texture mapping.
    /// </summary>
    public readonly double U;

    /// <summary>
    /// The Ｖ-texture mapping
    /// </summary>
    public readonly double V;

    /// <summary>
    /// Denotes whether the coordinate is invalid.
    /// </summary>
    /// <remarks>
    /// <value>
    /// <c>true</c> if the coordinate has no face or is not a number; otherwise, <c>false</c>.
    /// </value>
    /// </remarks>
    public bool IsInvalid => Face == Orientation.None || MathUtil.IsNaN(U) || MathUtil.IsNaN(V);

    /// <summary>
    /// Gets the 2d vector from the <see cref="CubeDirection"/> instance.
    /// </summary>
    /// <returns>
    /// A 2d vector from the <see cref="CubeDirection"/> instance.
    /// </returns>
    public Point2 Uv => new Point2(U, V);

    /// <summary>
    /// Initializes a new instance of the <see cref="CubeDirection"/> structure.
    /// </summary>
    /// <param name="u">
    /// The u-coordinate.
    /// </param>
    /// <param name="v">
    /// The v-coordinate.
    /// </param>
    /// <param name="facing">
    /// The face.
    /// </param>
    public CubeDirection(double u, double v, Orientation facing = Orientation.NegZ)
    {
        U = u;

        V = v;

        Face = facing;
    }

    /// <summary>
    /// Indicates whether the current object is equal to another object of the same type.
    /// </summary>
    public bool Equals(CubeDirection other)
    {
        // Double == comparison: NaN is never equal, and 0.0 equals -0.0.
        return Face == other.Face && U == other.U && V == other.V;
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    [HotPath]
    public override string ToString() => TextBuilder.CreateFormatter("(#;#;#)").Arg(U).Arg(V).Arg(CubemapMath.FaceName(Face));
}
