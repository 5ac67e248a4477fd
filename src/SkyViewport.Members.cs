/// <summary>The viewport members behind IMathOps, IMathOpsExt and IFlagA.</summary>
internal sealed partial class SkyViewport
{
    public SkyViewport()
    {
        camera = new CameraState2();
        Lens = Interval.Create(0.001, 20000000.0);
    }

    public CameraState2 State => camera;

    ICameraState IMathOps.Camera => camera;

    public int ViewWidth => width;

    public int ViewHeight => height;

    /// <summary>Same as <see cref="Lens"/>.</summary>
    public Interval DepthRange
    {
        get => Lens;
        set => Lens = value;
    }

    public double DistanceAt(float depth) => ToLinear(depth);

    /// <summary>True for logarithmic depth: the depth transforms use a near plane of 0.</summary>
    public bool IsArmed
    {
        get => logarithmicDepth;
        set
        {
            if (logarithmicDepth != value)
            {
                logarithmicDepth = value;
                Invalidate();
            }
        }
    }
}
