/// <summary>
/// Represents a projection that maps representative tiles to positions on a sphere.
/// </summary>
internal sealed class SinusoidalProjection : RasterProjectionBase
{
    /// <summary>
    /// Multiplied to X coordinates to get yaw.
    /// </summary>
    private readonly double yawScale;

    /// <summary>
    /// Multiplied to Y coordinates to get pitch.
    /// </summary>
    private readonly double pitchScale;

    protected override Vector3 ProjectToCube(double x, double y, double z)
    {
        // X runs from 0 to the source width, which maps yaw onto minus pi to pi; values just
        // outside are folded back by one turn.
        double yaw = x*yawScale - 3.141592653589793;
        if (yaw > 3.141592653589793)
        {
            yaw -= 6.283185307179586;
        }
        else if (yaw < -3.141592653589793)
        {
            yaw += 6.283185307179586;
        }
        // Y times pitchScale runs from 0 to 2, so the tanh argument spans pi to minus pi and
        // asin of it gives pitch.
        return CubemapMath.SphericalToCubeVector(yaw,
            MathUtil.Asin(System.Math.Tanh((1d - y*pitchScale)*3.141592653589793)), TargetGrid.Extent);
    }

    internal SinusoidalProjection(ITransformSource transforms, RasterGridPosition source,
        RasterGridPosition target, bool flipped) : base(transforms, source, target, true, flipped)
    {
        yawScale = 6.283185307179586/source.X;
        pitchScale = 2d/source.Y;
        SourceXTransform = WrapOrClamp.CreateWrapping(source.X);
    }
}
