/// <summary>A viewport that also maps depth: its near and far range and projection with a depth value.</summary>
internal interface IMathOpsExt : IMathOps
{
    /// <summary>The near and far distances of the depth range.</summary>
    Interval DepthRange { get; set; }

    /// <summary>The pixel a world point falls on, with its normalized depth pulled toward the eye by <paramref name="depthBias"/>.</summary>
    Vector32 ProjectWithDepth(double x, double y, double z, double depthBias = 0.0);

    /// <summary>The distance from the eye that a normalized depth value stands for.</summary>
    double DistanceAt(float depth);
}
