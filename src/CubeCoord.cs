using System;

/// <summary>
/// Represents a position on a cubemap face.
/// </summary>
[Tag]
[Inline]
partial struct CubeCoord : IEquatable<CubeCoord>
{
    /// <summary>
    /// Gets a mapper of the <see cref="CubeCoord"/> type.
    /// </summary>
    /// <returns>
    /// a conversion mapper of the <see cref="CubeCoord"/> type.
    /// </returns>
    public static IBinder<CubeCoord> CoordsType => CubeCoordSerializer.Instance.GetInstance();

    /// <summary>
    /// Denotes whether the coordinate is invalid.
    /// </summary>
    /// <remarks>
    /// <value>
    /// <c>true</c> if the coordinate has no face; otherwise, <c>false</c>.
    /// </value>
    /// </remarks>
    public bool IsInvalid => Face == Orientation.None;

    /// <summary>
    /// Gets the 2d vector from the <see cref="CubeCoord"/> instance.
    /// </summary>
    /// <returns>
    /// A 2d vector from the <see cref="CubeCoord"/> instance.
    /// </returns>
    public Size2 Xy => new Size2(X, Y);

    /// <summary>
    /// Initializes a new instance of the <see cref="CubeCoord"/> structure.
    /// </summary>
    /// <param name="u">
    /// The u-coordinate.
    /// </param>
    /// <param name="v">
    /// The v-coordinate.
    /// </param>
    /// <param name="face">
    /// The face.
    /// </param>
    public CubeCoord(int u, int v, Orientation face = Orientation.NegZ)
    {
        // The default face is NegZ, so a two-argument construction is a valid coordinate, not
        // Invalid.
        X = u;
        Y = v;
        Face = face;
    }

    /// <summary>
    /// Clamps the <see cref="CubeCoord"/> instance to the specified size.
    /// </summary>
    /// <param name="sideX">
    /// The X-axis expression of the face's size.
    /// </param>
    /// <param name="sideY">
    /// The Y-axis expression of the face's size.
    /// </param>
    /// <returns>
    /// The clamped <see cref="CubeCoord"/> instance.
    /// </returns>
    public CubeCoord ClampToSize(int sideX, int sideY) => new CubeCoord(MathUtil.Clamp(X, 0, sideX - 1), MathUtil.Clamp(Y, 0, sideY - 1), Face);

    /// <summary>
    /// Indicates whether the current object is equal to another object of the same type.
    /// </summary>
    public bool Equals(CubeCoord other)
    {
        // Face is compared too, so the same (X, Y) on different faces is unequal, as is an Invalid
        // coordinate against (0, 0) on NegZ.
        return Face == other.Face && X == other.X && Y == other.Y;
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    [HotPath]
    public override string ToString() => TextBuilder.CreateFormatter("(#;#;#)").Arg(X).Arg(Y).Arg(CubemapMath.FaceName(Face));

    /// <summary>
    /// Moves the <see cref="CubeCoord"/> instance onto the face that contains it.
    /// </summary>
    /// <param name="size">
    /// The length of the face sides.
    /// </param>
    /// <returns>
    /// The instance itself if it lies on its face; otherwise, the same position on the face that contains it.
    /// </returns>
    public CubeCoord ClampToFace(int size)
    {
        // Any coordinate outside [0, size] on either axis goes through FaceToCube and back, which
        // rewrites it onto the face that holds it. Values inside, including exactly 0 or size, are
        // returned unchanged.
        if (X < 0)
        {
            // If FaceToCube returns Undefined because the value is more than the range it accepts,
            // the result is whatever IntVectorToCubeCoord gives for that value.
            return CubemapMath.IntVectorToCubeCoord(CubemapMath.FaceToCube(this, size), size);
        }

        if (Y < 0)
        {
            return CubemapMath.IntVectorToCubeCoord(CubemapMath.FaceToCube(this, size), size);
        }

        if (X > size)
        {
            return CubemapMath.IntVectorToCubeCoord(CubemapMath.FaceToCube(this, size), size);
        }

        if (Y > size)
        {
            return CubemapMath.IntVectorToCubeCoord(CubemapMath.FaceToCube(this, size), size);
        }

        return this;
    }

    /// <summary>
    /// Gets the formatter of the <see cref="CubeCoord"/> type.
    /// </summary>
    public static readonly ISerializer<CubeCoord> Comparer = new CubemapPointFormatter();

    /// <summary>
    /// Gets a <see cref="CubeCoord"/> instance indicating no face.
    /// </summary>
    /// <remarks>
    /// The <see cref="CubeCoord.IsInvalid"/> member will return <c>true</c> on the returned instance.
    /// </remarks>
    public static readonly CubeCoord Invalid = new CubeCoord(0, 0, Orientation.None);

    /// <summary>
    /// Gets the origin of the default face.
    /// </summary>
    public static readonly CubeCoord Zero = new CubeCoord(0, 0, Orientation.NegZ);

    /// <summary>
    /// The cubemap face.
    /// </summary>
    public readonly Orientation Face;

    /// <summary>
    /// Gets the x-coordinate on the face.
    /// </summary>
    public readonly int X;

    /// <summary>
    /// Gets the y-coordinate on the face.
    /// </summary>
    public readonly int Y;
}
