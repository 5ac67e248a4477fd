/// <summary>
/// Represents a projection whose inverse maps representative tiles to positions on a
/// sphere.
/// </summary>
internal sealed class EqualAreaProjection : RasterProjectionBase
{
    /// <summary>
    /// Multiplied to yaw coordinates.
    /// </summary>
    private readonly double yawScale;

    /// <summary>
    /// Multiplied to pitch coordinates.
    /// </summary>
    private readonly double pitchScale;

    protected override Vector3 ProjectToCube(double x, double y, double z)
    {
        Point2 angles = CubemapMath.PointToFaceUv(x, y, z, SourceGrid.Extent);
        double row;
        double sine = MathUtil.Sin(angles.Y);
        // The constant is one over two pi, so row runs from 0 at one pole to 2 at the other, with
        // 1 at the equator.
        row = 1d - MathUtil.Log((1d + sine) / (1d - sine))*0.15915494309189535;
        // Rows outside 0 to 2 have no tile in the target grid, so the point is reported as
        // invalid.
        if (row < 0d || row > 2d)
        {
            return Vector3.Invalid;
        }
        return new Vector3((angles.X + 3.141592653589793)*yawScale, row*pitchScale, 0d);
    }

    internal EqualAreaProjection(ITransformSource transforms, RasterGridPosition source,
        RasterGridPosition target, bool flipped) : base(transforms, source, target, true, flipped)
    {
        // One full turn of yaw spans the target width; for example, a width of 1024 gives about
        // 163 columns per radian.
        yawScale = target.X/6.283185307179586;
        pitchScale = target.Y/2d;
        // Yaw wraps around, so the target X axis wraps instead of clamping.
        TargetXTransform = WrapOrClamp.CreateWrapping(target.X);
    }
}
