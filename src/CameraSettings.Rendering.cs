/// <summary>The screen resolution the terrain technique's vertex blend takes from the camera.</summary>
internal partial class CameraSettings
{
    /// <summary>The pixels a length covers at the given distance (see ProjectLength).</summary>
    public double Resolution(double length, double distance, bool outside) => ProjectLength(length, distance, outside);
}
