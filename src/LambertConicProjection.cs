/// <summary>
/// Represents a projection that maps representative tiles to positions on a band of
/// latitudes.
/// </summary>
internal sealed class LambertConicProjection : RasterProjectionBase
{
    /// <summary>
    /// The northern pitch in radians.
    /// </summary>
    private readonly double north;

    /// <summary>
    /// Added to yaw coordinates.
    /// </summary>
    private readonly double yawOffset;

    /// <summary>
    /// Multiplied to X coordinates to get yaw.
    /// </summary>
    private readonly double yawScale;

    /// <summary>
    /// Multiplied to Y coordinates and subtracted from the northern pitch.
    /// </summary>
    private readonly double pitchScale;

    protected override Vector3 ProjectToCube(double x, double y, double z)
    {
        // Yaw is folded back into minus pi to pi after the offset, so a center yaw near the seam
        // still lands on a valid angle.
        double yaw = x*yawScale + yawOffset;
        if (yaw > 3.141592653589793)
        {
            yaw -= 6.283185307179586;
        }
        else if (yaw < -3.141592653589793)
        {
            yaw += 6.283185307179586;
        }
        // Pitch falls linearly from the northern pitch as Y grows.
        return CubemapMath.SphericalToCubeVector(yaw, north - y*pitchScale, TargetGrid.Extent);
    }

    internal LambertConicProjection(ITransformSource transforms, RasterGridPosition source,
        RasterGridPosition target, double centerYaw, double northPitch, double southPitch,
        bool flipped) : base(transforms, source, target, true, flipped)
    {
        yawOffset = centerYaw*0.017453292519943295;
        north = northPitch*0.017453292519943295;
        yawScale = 6.283185307179586/Source.X;
        // Each source row spans an equal share of the band in radians; for example, 60 degrees
        // over 120 rows is about 0.0087 radians per row.
        pitchScale = (northPitch - southPitch)*0.017453292519943295/Source.Y;
        SourceXTransform = WrapOrClamp.CreateWrapping(source.X);
        // As in the conic inverse, an edge is treated specially in the clamp only at a pole.
        SourceYTransform = WrapOrClamp.Create(source.Y, MathUtil.AreClose(MathUtil.Abs(northPitch), 90d),
            MathUtil.AreClose(MathUtil.Abs(southPitch), 90d));
    }
}
