/// <summary>
/// The screen-space measures the terrain refiners take from the camera: a size seen at a distance
/// covers size * scale / distance pixels; sizes outside the view use the scale times outsideScale.
/// The squared forms compare against squared pixel thresholds.
/// </summary>
internal partial class CameraSettings
{
    /// <summary>Pixels covered by a unit size at unit distance.</summary>
    private double screenScale = 1.0;

    /// <summary>Factor on the scale for sizes outside the view (below 1 refines them less).</summary>
    private double outsideScale = 1.0;

    private bool cullingEnabled;

    /// <summary>The view volume; the normals point inside.</summary>
    private Plane[] frustum;

    public bool IsEnabled => cullingEnabled && frustum != null;

    public bool CullingEnabled => IsEnabled;

    public void CopyFrom(CameraSettings other)
    {
        if (other == null)
        {
            screenScale = 1.0;
            outsideScale = 1.0;
            cullingEnabled = false;
            frustum = null;
            return;
        }
        screenScale = other.screenScale;
        outsideScale = other.outsideScale;
        cullingEnabled = other.cullingEnabled;
        frustum = other.frustum;
    }

    /// <summary>True unless the sphere lies wholly outside a plane of the view volume.</summary>
    public bool Intersects(double x, double y, double z, double radius)
    {
        if (frustum == null)
            return true;
        Vector3 center = new Vector3(x, y, z);
        foreach (Plane plane in frustum)
        {
            if (plane.DistanceTo(center) < -radius)
                return false;
        }
        return true;
    }

    public bool IsVisible(double x, double y, double z, double radius) => Intersects(x, y, z, radius);

    private double ScaleFor(bool outside) => outside ? screenScale * outsideScale : screenScale;

    /// <summary>The squared pixel size of a size at the given squared distance.</summary>
    public double GetScreenError(double size, double distanceSquared, bool outside)
    {
        double pixels = size * ScaleFor(outside);
        return pixels * pixels / distanceSquared;
    }

    public double ProjectError(double size, double distanceSquared, bool outside) => GetScreenError(size, distanceSquared, outside);

    public double ScreenError(double size, double distanceSquared, bool outside) => GetScreenError(size, distanceSquared, outside);

    public double ScreenSize(double size, double distanceSquared, bool outside) => GetScreenError(size, distanceSquared, outside);

    /// <summary>As GetScreenError for a size that is already squared.</summary>
    public double Measure(double sizeSquared, double distanceSquared, bool outside)
    {
        double scale = ScaleFor(outside);
        return sizeSquared * scale * scale / distanceSquared;
    }

    /// <summary>The squared distance at which a size covers the squared pixel threshold.</summary>
    public double GetThreshold(double thresholdSquared, double size, bool outside)
    {
        double pixels = size * ScaleFor(outside);
        return pixels * pixels / thresholdSquared;
    }

    /// <summary>The pixels a length covers at the given distance.</summary>
    public double ProjectLength(double length, double distance, bool outside) => length * ScaleFor(outside) / distance;

    public double Normalize(double length, double distance, bool outside) => ProjectLength(length, distance, outside);

    /// <summary>The world size that covers threshold pixels at the given squared distance.</summary>
    public double AdjustThreshold(double threshold, double distanceSquared, bool outside) => threshold * MathUtil.Sqrt(distanceSquared) / ScaleFor(outside);
}
