/// <summary>
/// Represents a projection whose inverse maps representative tiles to positions on a
/// band of latitudes.
/// </summary>
internal sealed class AlbersConicProjection : RasterProjectionBase
{
    /// <summary>
    /// The southern pitch in radians.
    /// </summary>
    private readonly double south;

    /// <summary>
    /// The northern pitch in radians.
    /// </summary>
    private readonly double north;

    /// <summary>
    /// Subtracted from yaw coordinates.
    /// </summary>
    private readonly double yawOffset;

    /// <summary>
    /// Multiplied to yaw coordinates.
    /// </summary>
    private readonly double yawScale;

    /// <summary>
    /// Multiplied to pitch coordinates after subtracting them from the northern pitch.
    /// </summary>
    private readonly double pitchScale;

    protected override Vector3 ProjectToCube(double x, double y, double z)
    {
        Point2 angles = CubemapMath.PointToFaceUv(x, y, z, SourceGrid.Extent);
        // The clamp keeps pitch within half a turn before the band test.
        angles = new Point2(angles.X, MathUtil.Clamp(angles.Y, -3.141592653589793, 3.141592653589793));
        // Max and min are used so the band test holds whichever of north and south is larger.
        if (angles.Y > MathUtil.Max(north, south))
        {
            return Vector3.Invalid;
        }
        if (angles.Y < MathUtil.Min(north, south))
        {
            return Vector3.Invalid;
        }
        // Rows count down from the northern pitch, so north maps to row 0.
        return new Vector3((angles.X - yawOffset)*yawScale, (north - angles.Y)*pitchScale, 0d);
    }

    internal AlbersConicProjection(ITransformSource transforms, RasterGridPosition source,
        RasterGridPosition target, double centerYaw, double northPitch, double southPitch,
        bool flipped) : base(transforms, source, target, true, flipped)
    {
        yawOffset = centerYaw*0.017453292519943295;
        north = northPitch*0.017453292519943295;
        south = southPitch*0.017453292519943295;
        yawScale = Target.X/6.283185307179586;
        // The degree span is turned into radians by the factor 57.29..., which is 180 over pi; for
        // example, 100 rows over 50 degrees gives about 114.6 rows per radian.
        pitchScale = Target.Y/(northPitch - southPitch)*57.29577951308232;
        TargetXTransform = WrapOrClamp.CreateWrapping(target.X);
        // An edge is treated specially in the clamp only when its pitch is a pole, where latitude
        // cannot go further.
        TargetYTransform = WrapOrClamp.Create(target.Y, MathUtil.AreClose(MathUtil.Abs(northPitch), 90d),
            MathUtil.AreClose(MathUtil.Abs(southPitch), 90d));
    }
}
