using System;

/// <summary>The projection a camera state writes: which field of view applies, and its value before and after zoom.</summary>
internal partial class CameraSettings
{
    /// <summary>ownProjection for the camera's field of view, sharedProjection for the distance value.</summary>
    public Choice Projection { get; set; }

    /// <summary>The field of view (or distance value) before zoom.</summary>
    public double BaseFov { get; set; }

    /// <summary>The field of view (or distance value) after zoom.</summary>
    public double EffectiveFov { get; set; }

    /// <summary>
    /// The field of view whose tangent of the half angle is <paramref name="factor"/> times that of
    /// <paramref name="angle"/>, as zoom or an aspect ratio changes it; in degrees unless <paramref name="radians"/>.
    /// </summary>
    public static double ScaleFov(double angle, double factor, bool radians)
    {
        double half = radians ? angle * 0.5 : angle * (Math.PI / 360.0);
        double result = 2.0 * Math.Atan(Math.Tan(half) * factor);
        return radians ? result : result * (180.0 / Math.PI);
    }

    public static double ComputeAngle(double angle, double factor, bool radians) => ScaleFov(angle, factor, radians);
}
