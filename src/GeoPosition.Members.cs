using System;
using System.Globalization;

internal readonly partial struct GeoPosition
{
    /// <summary>The height, under the name callers read it by.</summary>
    public double Altitude => Height;

    public bool Equals(GeoPosition other) =>
        Coordinates.Equals(other.Coordinates) && MathUtil.NearlyEqual(Height, other.Height) && Vertical == other.Vertical;

    /// <summary>The coordinates in the given format, followed by the height.</summary>
    public string Format(OpenFlags flags) =>
        Coordinates.Format(flags) + " " + Height.ToString("0.###", CultureInfo.InvariantCulture);
}
