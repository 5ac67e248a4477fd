using System;

/// <summary>
/// Per-component rules of trajectory layouts: angles wrap to [-180, 180), latitudes clamp to
/// [-90, 90], linear values stay; and the vertical reference that an altitude kind is measured from.
/// </summary>
internal static class Interpolator
{
    /// <summary>Brings a value into the domain of its component.</summary>
    [HotPath]
    public static double Normalize(double value, Alignment3 domain)
    {
        switch (domain)
        {
            case Alignment3.Angle:
                return LatLon.NormalizeLongitude(value, true);
            case Alignment3.Latitude:
                return LatLon.ClampLatitude(value);
            default:
                return value;
        }
    }

    /// <summary>Wraps a stored (unwrapped) value back into the domain of its component.</summary>
    [HotPath]
    public static double Wrap(double value, Alignment3 domain)
    {
        return Normalize(value, domain);
    }

    /// <summary>
    /// Shifts an angle by whole turns so that it lies within half a turn of the previous value, so
    /// interpolation between the two never crosses the seam. Other domains are returned unchanged.
    /// </summary>
    [HotPath]
    public static double Unwrap(double previous, double value, Alignment3 domain)
    {
        if (domain != Alignment3.Angle || double.IsNaN(previous) || double.IsNaN(value))
        {
            return value;
        }
        return value + 360d * Math.Round((previous - value) / 360d);
    }

    /// <summary>
    /// The vertical reference of an altitude kind: altitude is ellipsoidal (geoid when ellipsoidal
    /// heights are not wanted), MSL is geoid, AGL is terrain, height is surface; other kinds none.
    /// </summary>
    [HotPath]
    public static Corner VerticalReferenceOf(SlotKind kind, bool ellipsoidal)
    {
        switch (kind)
        {
            case SlotKind.Altitude:
                return ellipsoidal ? Corner.Ellipsoid : Corner.Geoid;
            case SlotKind.AltitudeMsl:
                return Corner.Geoid;
            case SlotKind.AltitudeAgl:
                return Corner.Terrain;
            case SlotKind.Height:
                return Corner.Surface;
            default:
                return Corner.None;
        }
    }
}
