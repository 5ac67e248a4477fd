using System;

/// <summary>The camera measures the shadow cascades split their depth range by.</summary>
internal partial class CameraSettings
{
    /// <summary>The field of view in degrees, after zoom.</summary>
    public double FieldOfView => EffectiveFov;

    /// <summary>
    /// The world size of one of <paramref name="pixels"/> pixels across the field of view at the
    /// given distance; sizes outside the view use the outside scale (see GetScreenError).
    /// </summary>
    public double PixelSize(int pixels, double distance, bool outside)
    {
        double size = 2.0 * distance * Math.Tan(FieldOfView * (Math.PI / 360.0)) / pixels;
        return outside ? size / outsideScale : size;
    }
}
