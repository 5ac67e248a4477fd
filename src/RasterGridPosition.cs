/*
 * Describes a raster grid as either a cube, with one Extent per face, or a rectangle of X by Y,
 * and uses Kind to tell point grids from area grids. The factories round sizes through
 * ProjectionMath.ClampLevel. RasterProjectionBase reads Shape and Kind to choose half-cell
 * offsets.
 */
using System;

[Tag, Flag, Inline]
partial struct RasterGridPosition : IEquatable<RasterGridPosition>
{
    public readonly Visibility Kind;
    public readonly int Y;
    public readonly int Extent;
    public readonly SwitchState Shape;
    public readonly int X;
    /// <summary>
    /// Point grids have one more sample than cells on each axis: X 4 and Y 3 give 5 by 4.
    /// </summary>
    public Size2 AsPoint => Kind == Visibility.Point ? new Size2(X + 1, Y + 1) : new Size2(X, Y);
    public Orientation PrimaryFace => Shape == SwitchState.Cube ? Orientation.PositiveX : Orientation.NegativeZ;
    public Orientation SecondaryFace => Shape == SwitchState.Cube ? Orientation.NegativeZ : Orientation.NegativeZ;
    [HotPath, Factory]
    public static RasterGridPosition CreateDefault(int size = 1 << 30, Visibility kind = Visibility.Point)
    {
        // The extent becomes a power of two in [256, 2^30] and is stored in X, Y and Extent alike;
        // 1000 gives 1024.
        int level = ProjectionMath.ClampLevel(size);
        return new RasterGridPosition(kind, level, level, SwitchState.Cube, level);
    }
    [HotPath, Factory]
    public static RasterGridPosition CreateShaped(SwitchState shape, int width, int height, Visibility kind = Visibility.Point)
    {
        // For a cube, ClampLevel takes height as its minimum, so the cube fits the larger side.
        // CreateDefault then clamps again, which leaves an in-range power of two as it is.
        return shape == SwitchState.Rect
            ? RasterGridPosition.CreateRegion(width, height, kind)
            : RasterGridPosition.CreateDefault(ProjectionMath.ClampLevel(width, height), kind);
    }
    [HotPath, Factory]
    public static RasterGridPosition CreateRegion(int width, int height, Visibility kind = Visibility.Point)
    {
        // A rectangle keeps its exact X and Y, and Extent is the power of two that covers both.
        return new RasterGridPosition(kind, height, ProjectionMath.ClampLevel(width, height), SwitchState.Rect, width);
    }
    public bool Equals(RasterGridPosition other)
    {
        return Kind == other.Kind && Y == other.Y && Extent == other.Extent &&
            Shape == other.Shape && X == other.X;
    }
    public override string ToString()
    {
        string kind = Kind == Visibility.Area ? "area" : "point";
        // A cube prints its Extent and kind; a rectangle prints X, Y and kind.
        return Shape != SwitchState.Rect ? TextBuilder.CreateEncoder("{#;#}").Arg2(Extent).Arg1(kind) :
            TextBuilder.CreateFormatter("{#;#;#}").Arg3(X).Arg2(Y).Arg1(kind);
    }
    private RasterGridPosition(Visibility kind, int y, int extent, SwitchState shape, int x)
    {
        Kind = kind;
        Y = y;
        Extent = extent;
        Shape = shape;
        X = x;
    }
}
