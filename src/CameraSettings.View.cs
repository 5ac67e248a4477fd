using System;

internal partial class CameraSettings
{
    /// <summary>
    /// Sets the screen scale from the viewport: a unit size at unit distance covers height / (2 tan(fov/2)) pixels.
    /// </summary>
    public void SetSize(double width, double height)
    {
        double tangent = Math.Tan(FieldOfView * (Math.PI / 360.0));

        screenScale = tangent > 0.0 ? height / (2.0 * tangent) : height;
    }
}
