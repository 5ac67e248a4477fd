/*
 * Immutable camera pose of pitch, latitude, longitude, height and heading, compared field by field
 * with MathUtil.AreEqual rather than exact equality, and printed as a one-line summary.
 */
using System;

[TestHook, Flag, Inline]
internal struct CameraPose : IEquatable<CameraPose>
{
    public readonly double Height;
    public readonly double Latitude;
    public readonly double Longitude;
    public readonly double Pitch;
    public readonly double Heading;

    /// <summary>
    /// Pitch comes first in the argument order, unlike the field order; height and heading default
    /// to 0, and the accessors rely on this order when rebuilding poses.
    /// </summary>
    public CameraPose(double pitch, double latitude, double longitude, double height = 0, double heading = 0)
    {
        Pitch = pitch;
        Latitude = latitude;
        Longitude = longitude;
        Height = height;
        Heading = heading;
    }

    public bool Equals(CameraPose other) =>
        MathUtil.AreEqual(Pitch, other.Pitch) &&
        MathUtil.AreEqual(Latitude, other.Latitude) &&
        MathUtil.AreEqual(Longitude, other.Longitude) &&
        MathUtil.AreEqual(Height, other.Height) &&
        MathUtil.AreEqual(Heading, other.Heading);

    /// <summary>
    /// Pitch is shown with one decimal, latitude and longitude together as degrees and minutes,
    /// height in metres with one fixed decimal, then heading.
    /// </summary>
    public override string ToString() =>
        TextBuilder.CreateWriter("# : # : HGT # m : HDG #°")
            .Arg(CharCategories.Format(Pitch, 1), (TextEscaper)null)
            .Arg(new LatLon(Latitude, Longitude).Format(OpenFlags.DegreesMinutes), (TextEscaper)null)
            .Arg(Height, NumberStyle.OneDecimal | NumberStyle.Fixed)
            .Arg(Heading, NumberStyle.Fixed);
}
