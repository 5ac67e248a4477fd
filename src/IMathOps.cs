/// <summary>A viewport of a camera: its size and the mappings between world points and screen pixels.</summary>
internal interface IMathOps
{
    /// <summary>The camera's lens settings: zoom, distance and field of view.</summary>
    ICameraState Camera { get; }

    /// <summary>The camera the viewport looks through, for moving it.</summary>
    CameraState2 State { get; }

    int ViewWidth { get; }

    int ViewHeight { get; }

    /// <summary>The ray through pixel (x, y).</summary>
    Box ProjectToRaster(float x, float y);

    /// <summary>The pixel a world point falls on; Empty for points behind the eye.</summary>
    Vector2f ProjectPoint(double x, double y, double z);
}
