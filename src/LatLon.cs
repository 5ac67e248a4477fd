/*
 * Represents a latitude and longitude in degrees, with factories that build one from radians, from
 * cube-map face vectors and from text. Text is parsed first as degrees, minutes and seconds with
 * hemisphere letters, then as two comma-separated decimals. Format writes the degree-minute-second
 * form back out, so ToString output parses again. Format and the scale table share one unit,
 * thousandths of an arc second, with 3,600,000 per degree. Static helpers clamp latitude and wrap
 * longitudes, bearings and radian angles. Equality allows small differences and treats longitudes
 * of 180 and -180 as the same.
 */
using System;
using System.ComponentModel;

/// <summary>
/// Represents a position in geographical coordinates
/// </summary>
[Tag]
[ApiId("495DA3C6-5C83-448B-A77E-F04752A98BB4")]
[TypeConverter(typeof(LatLonConverter))]
internal readonly struct LatLon : IEquatable<LatLon>
{
    public static readonly IDeserializer<LatLon> Serializer = new LatLonSerializer();

    /// <summary>
    /// The point on the equator at longitude 180°
    /// </summary>
    public static readonly LatLon AntimeridianEast = new LatLon(0, 180);
    /// <summary>
    /// The North Pole
    /// </summary>
    public static readonly LatLon NorthPole = new LatLon(90, 0);
    /// <summary>
    /// The North Pole at longitude 180°
    /// </summary> 
    public static readonly LatLon NorthPoleAntimeridian = new LatLon(90, 180);
    /// <summary>
    /// The North Pole at longitude -180°
    /// </summary> 
    public static readonly LatLon NorthPoleOpposite = new LatLon(90, -180);
    /// <summary>
    /// The South Pole
    /// </summary>
    public static readonly LatLon SouthPole = new LatLon(-90, 0);
    /// <summary>
    /// The South Pole at longitude 180°
    /// </summary> 
    public static readonly LatLon SouthPoleAntimeridian = new LatLon(-90, 180);
    /// <summary>
    /// The South Pole at longitude -180°
    /// </summary> 
    public static readonly LatLon SouthPoleOpposite = new LatLon(-90, -180);
    /// <summary>
    /// An invalid <see cref='LatLon'/>
    /// </summary>
    public static readonly LatLon Invalid = new LatLon(MathUtil.NaN, MathUtil.NaN);

    /// <summary>
    /// The point on the equator at longitude -180°
    /// </summary>
    public static readonly LatLon AntimeridianWest = new LatLon(0, -180);
    /// <summary>
    /// A point of zero latitude and longitude
    /// </summary>
    public static readonly LatLon Origin = new LatLon(0, 0);

    /// <summary>
    /// Latitude is north positive and longitude east positive, both in degrees; the constructor
    /// stores them as given, without clamping or wrapping.
    /// </summary>
    public readonly double Latitude;
    public readonly double Longitude;

    /// <summary>
    /// Scale steps in thousandths of an arc second, ascending from 1 to 1,296,000,000, which is 360
    /// degrees; ScaleAt divides by 3,600,000 to give degrees.
    /// </summary>
    internal static readonly int[] ScaleSteps =
    {
        1, 2, 4, 5, 8, 10, 20, 25, 40, 50,
        100, 125, 200, 250, 500, 1000, 2000, 3000, 4000, 5000,
        6000, 10000, 12000, 15000, 20000, 30000, 60000, 120000, 180000, 240000,
        300000, 360000, 600000, 720000, 900000, 1200000, 1800000, 3600000, 7200000, 10800000,
        14400000, 18000000, 21600000, 28800000, 32400000, 36000000, 43200000, 54000000, 64800000, 72000000,
        86400000, 108000000, 129600000, 144000000, 162000000, 216000000, 259200000, 324000000, 432000000, 648000000,
        1296000000,
    };

    /// <summary>
    /// NaN or infinity in either field makes the whole value invalid.
    /// </summary>
    public bool IsInvalid => IsInvalidValue(Latitude) || IsInvalidValue(Longitude);

    public double LatitudeRadians => Latitude * (System.Math.PI / 180);

    public double LongitudeRadians => Longitude * (System.Math.PI / 180);


    [HotPath]
    [Factory]
    public static LatLon FromCubemapFace(Orientation face)
    {
        // For an unknown face the item is reported, and if reporting returns, default(LatLon),
        // latitude 0 and longitude 0, is returned.
        switch (face)
        {
            case Orientation.PositiveX:
                return new(0, 90);
            case Orientation.NegativeX:
                return new(0, -90);
            case Orientation.South:
                return new(-90, 0);
            case Orientation.NegativeY:
                return new(90, 0);
            case Orientation.Back:
                return new(0, -180);
            case Orientation.Front:
                return new(0, 0);
            default:
                TinmanException.ReportUnknownItem("LatLon.ForCubemapFace", "CubemapFace", (int)face);
                return default(LatLon);
        }
    }


    [HotPath]
    [Factory]
    public static LatLon FromVector(Edge vector, int scale = 1073741824) => FromVector(vector.X, vector.Y, vector.Z, scale);


    [HotPath]
    [Factory]
    public static LatLon FromVector(int x, int y, int z, int scale = 1073741824) =>
        FromVector(x, y, (double)z, scale);


    [HotPath]
    [Factory]
    public static LatLon FromVector(Vector3 vector, int scale = 1073741824) => FromVector(vector.X, vector.Y, vector.Z, scale);


    /// <summary>
    /// Every FromVector overload ends here: the vector is mapped to a point, which FromPoint reads
    /// as radians with longitude in X and latitude in Y and turns into degrees.
    /// </summary>
    [HotPath]
    [Factory]
    public static LatLon FromVector(double x, double y, double z, int scale = 1073741824) =>
        FromPoint(CubemapMath.PointToFaceUv(x, y, z, scale));


    /// <summary>
    /// Create <see cref='LatLon'/> instance from a point holding longitude and latitude in radians.
    /// </summary>
    [HotPath]
    [Factory]
    public static LatLon FromPoint(Point2 point) => FromRadians((point.Y), (point.X));


    /// <summary>
    /// Create <see cref='LatLon'/> instance from coordinates in radians.
    /// </summary>
    /// <param name="latitude">Latitude in radians</param>
    /// <param name="longitude">Longitude in radians, East positive, West negative</param>
    [HotPath]
    [Factory]
    public static LatLon FromRadians(double latitude, double longitude) => new(latitude / (System.Math.PI / 180),
        longitude / (System.Math.PI / 180));

    /// <summary>
    /// Create <see cref='LatLon'/> instance from a string
    /// </summary>
    [HotPath]
    [Factory]
    public static LatLon Parse(string text)
    {
        // Parse is TryParse plus an exception; the text ? succeeds there, so it returns Invalid
        // here instead of throwing.
        if (!TryParse(text, out var result))
            throw ConfigMessageFactory.Create($"Bad input string: {text}", ConfigMessageKind.Error)
                .ToException("LatLon.FromString");

        return result;
    }

    /// <summary>
    /// Returns false with Invalid for null text and true with Invalid for ?; any other text is
    /// tried in degree-minute-second form before the decimal one.
    /// </summary>
    [HotPath]
    [Factory]
    public static bool TryParse(string text, out LatLon result)
    {
        if (text == null)
        {
            result = Invalid;

            return false;
        }

        if (text == "?")
        {
            result = Invalid;

            return true;
        }

        // A ParseException from the decimal path becomes false; the degree-minute-second path
        // catches its own.
        try
        {
            if (TryParseDms(text, out result))
                return true;

            return TryParseDecimal(text, out result);
        }
        catch (ParseException)
        {
            result = Invalid;

            return false;
        }
    }

    public LatLon(double latitude, double longitude)
    {
        this.Latitude = latitude;
        this.Longitude = longitude;
    }

    /// <summary>
    /// IsInvalid is built on this test; Format prints such values as ?, and GeoBox.Include skips
    /// them.
    /// </summary>
    [HotPath]
    public static bool IsInvalidValue(double value) => MathUtil.IsNaN(value) || MathUtil.IsInfinity(value);

    [HotPath]
    public static int NearestScaleIndex(double degrees, bool preferred = false)
    {
        // Degrees become thousandths of an arc second, the unit of ScaleSteps, rounded to an int:
        // 0.5 degrees gives 1,800,000.
        int target = (int)MathUtil.Round(degrees * 3.6e+06, 0);

        int nearest = 0;
        long nearestDistance = long.MaxValue;

        for (int index = 0; index < ScaleSteps.Length; index++)
        {
            // With preferred set, only the listed indices take part; index 0 is among them, so a
            // listed index is always returned.
            if (preferred && !(index is 0 or 3 or 7 or 9 or 13 or 14 or 15 or 19 or 23 or 25 or 26 or 30 or 34 or 36 or 37 or 41 or 47 or 51 or 55 or 58 or 60))
                continue;

            long distance = System.Math.Abs(ScaleSteps[index] - target);

            // Using <= lets a later, larger step win a tie. For 0.5 degrees the exact match is
            // index 36, whose ScaleAt value is 0.5.
            if (distance <= nearestDistance)
            {
                nearestDistance = distance;
                nearest = index;
            }
        }

        return nearest;
    }

    [HotPath]
    public static double ScaleAt(int index)
    {
        // Reverses the conversion above: ScaleAt(37) is 3,600,000 divided by 3,600,000, one
        // degree.
        return ScaleSteps[index] / 3.6e+06;
    }

    [HotPath]
    public static double ClampLatitude(double latitude)
    {
        // NaN fails both comparisons and is returned unchanged.
        if (latitude < -90d)
            return -90d;

        if (latitude > 90d)
            return 90d;

        return latitude;
    }

    [HotPath]
    public static double NormalizeLongitude(double longitude, bool force = true)
    {
        // With force off, values already in -180..180 are left untouched, so 180 stays 180. With
        // force on, every value goes through the remainder, and the follow-up step keeps the
        // result from staying below -180.
        if (force || longitude is < -180d or > 180d)
        {
            longitude = MathUtil.Remainder(longitude + 180d, 360d) - 180d;

            if (longitude < -180d)
                longitude += 360d;
        }

        return longitude;
    }


    [HotPath]
    public static double NormalizeBearing(double bearing, bool force = true)
    {
        // Same pattern on 0..360: with force off, bearings inside the range, 0 and 360 included,
        // pass through.
        if (force || bearing is < 0 or > 360d)
        {
            bearing = MathUtil.Remainder(bearing, 360d);

            if (bearing < 0)
                bearing += 360d;
        }

        return bearing;
    }


    /// <summary>
    /// Wraps an angle in radians into '±π'
    /// </summary>
    /// <param name="angle">Angle in radians</param>
    /// <param name="force">Forces wrapping</param>
    [HotPath]
    public static double NormalizeRadians(double angle, bool force = true)
    {
        // Same pattern on ±π: with force off, angles already inside the range, both ends included,
        // pass through.
        if (force || angle < -System.Math.PI || angle > System.Math.PI)
        {
            angle = MathUtil.Remainder(angle + System.Math.PI, 2 * System.Math.PI) - System.Math.PI;

            if (angle < -System.Math.PI)
                angle += 2 * System.Math.PI;
        }

        return angle;
    }


    /// <summary>
    /// Latitudes must be nearly equal; longitudes match when nearly equal or when both lie near
    /// ±180. So AntimeridianEast equals AntimeridianWest, and NorthPoleAntimeridian equals
    /// NorthPoleOpposite.
    /// </summary>
    [HotPath]
    public bool Equals(LatLon other) =>
        MathUtil.NearlyEqual(Latitude, other.Latitude) &&
        (MathUtil.NearlyEqual(Longitude, other.Longitude) || MathUtil.NearlyEqual(System.Math.Abs(this.Longitude), 180) && MathUtil.NearlyEqual(System.Math.Abs(other.Longitude), 180));


    public override string ToString() => Format(OpenFlags.Milliseconds | OpenFlags.TrimZeros);


    /// <summary>
    /// Create a string of this LatLon in a specified format
    /// </summary>
    [HotPath]
    public string Format(OpenFlags flags)
    {
        // Invalid values print as ?, which TryParse accepts back as Invalid.
        if (IsInvalid)
            return "?";

        char eastWest = Longitude < 0 ? 'W' : 'E';
        char northSouth = Latitude < 0 ? 'S' : 'N';

        // Absolute values are converted to thousandths of an arc second and rounded to nearest by
        // adding 0.5 before truncating; the sign survives only in the hemisphere letters.
        long lon = (long)(System.Math.Abs(Longitude) * 3_600_000 + 0.5);
        long lat = (long)(System.Math.Abs(Latitude) * 3_600_000 + 0.5);


        var precision = flags & OpenFlags.PrecisionMask;

        // Rounding acts on the total before it is split, so a carry moves upward: 10.99999 degrees
        // at minute precision becomes 11°00'. At degree precision 12.5 gives 45,000,000 plus
        // 1,800,000, divided by 3,600,000, which is 13. Other precisions, milliseconds included,
        // keep only the rounding from above.
        switch (precision) //Round to the selected precision level
        {
            case OpenFlags.Degrees:
                lon = (lon + 1800000) / 3600000 * 3600000;
                lat = (lat + 1800000) / 3600000 * 3600000;
                break;
            case OpenFlags.Minutes:
                lon = (lon + 30000) / 60000 * 60000;
                lat = (lat + 30000) / 60000 * 60000;
                break;
            case OpenFlags.Seconds:
                lon = (lon + 500) / 1000 * 1000;
                lat = (lat + 500) / 1000 * 1000;
                break;
        }

        long lonMilliseconds = lon % 1000;
        long lonSeconds = lon / 1000 % 60;
        long lonMinutes = lon / 60000 % 60;
        long lonDegrees = lon / 3600000;

        long latMilliseconds = lat % 1000;
        long latSeconds = lat / 1000 % 60;
        long latMinutes = lat / 60000 % 60;
        long latDegrees = lat / 3600000;

        // Trimming steps down one level at a time, and only when the field is zero in both
        // coordinates, so one call can fall from milliseconds all the way to degrees.
        if ((flags & OpenFlags.TrimZeros) != 0)
        {
            if (precision == OpenFlags.Milliseconds && lonMilliseconds == 0 && latMilliseconds == 0)
            {
                precision = OpenFlags.Seconds;
            }
            if (precision == OpenFlags.Seconds && lonSeconds == 0 && latSeconds == 0)
            {
                precision = OpenFlags.Minutes;
            }
            if (precision == OpenFlags.Minutes && lonMinutes == 0 && latMinutes == 0)
            {
                precision = OpenFlags.Degrees;
            }
        }

        // ToString of (10.5, 20) trims to minutes, since latitude keeps 30 minutes, and prints
        // 10°30'N 20°00'E. Precisions not matched here print degrees only.
        switch (precision)
        {
            case OpenFlags.Milliseconds:
                return FormattableString.Invariant($"{latDegrees}°{latMinutes:00}'{latSeconds:00}.{latMilliseconds:000}\"{northSouth} {lonDegrees}°{lonMinutes:00}'{lonSeconds:00}.{lonMilliseconds:000}\"{eastWest}");
            case OpenFlags.Seconds:
                return FormattableString.Invariant($"{latDegrees}°{latMinutes:00}'{latSeconds:00}\"{northSouth} {lonDegrees}°{lonMinutes:00}'{lonSeconds:00}\"{eastWest}");
            case OpenFlags.Minutes:
                return FormattableString.Invariant($"{latDegrees}°{latMinutes:00}'{northSouth} {lonDegrees}°{lonMinutes:00}'{eastWest}");
            default:
                return FormattableString.Invariant($"{latDegrees}°{northSouth} {lonDegrees}°{eastWest}");
        }
    }

    private static bool TryParseDms(string text, out LatLon result)
    {
        // The form is two parts separated by the first space, each ending in a hemisphere letter,
        // with latitude and longitude in either order.
        result = Origin;

        if (text.Length == 0)
            return false;

        int space = text.IndexOf(" ");

        if (space == -1 || space == 0)
            return false;

        int firstSign = 1;
        int secondSign = 1;

        bool firstIsLatitude;
        char hemisphere;

        // The letter before the space fixes which coordinate comes first and its sign; W and S
        // make it negative.
        switch (hemisphere = text[space - 1])
        {
            case 'E':
                firstIsLatitude = false;
                break;
            case 'W':
                firstSign = -1;
                firstIsLatitude = false;
                break;
            case 'N':
                firstIsLatitude = true;
                break;
            case 'S':
                firstSign = -1;
                firstIsLatitude = true;
                break;
            default:
                return false;
        }

        // The final letter must name the other axis, so two latitude letters or two longitude
        // letters are rejected.
        switch (hemisphere = text[text.Length - 1])
        {
            case 'E':
                if (!firstIsLatitude)
                    return false;
                break;
            case 'W':
                if (!firstIsLatitude)
                    return false;

                secondSign = -1;
                break;
            case 'N':
                if (firstIsLatitude)
                    return false;
                break;
            case 'S':
                if (firstIsLatitude)
                    return false;

                secondSign = -1;
                break;
            default:
                return false;
        }

        int firstDegreeMark;
        if ((firstDegreeMark = text.IndexOf("°")) == -1)
            return false;

        int secondDegreeMark;
        if ((secondDegreeMark = text.IndexOf("°", space)) == -1)
            return false;

        int firstMinuteMark, secondMinuteMark, firstSecondMark, secondSecondMark;

        // Minute and second marks found only after the space belong to the second part, so they
        // are dropped for the first part.
        if ((firstMinuteMark = text.IndexOf("'")) > space)
            firstMinuteMark = -1;

        if ((firstSecondMark = text.IndexOf("\"")) > space)
            firstSecondMark = -1;

        secondMinuteMark = text.IndexOf("'", space);
        secondSecondMark = text.IndexOf("\"", space);

        var parser = new NumberParser();

        double first, second;

        try
        {
            // Degrees and minutes must be integers, and AtEnd rejects any leftover characters in
            // each field.
            first = parser.Reset(text.Substring(0, firstDegreeMark)).ParseIntegerValue(NumberStyle.Default);

            if (!parser.AtEnd)
                return false;

            if (firstMinuteMark != -1)
            {
                first += parser.Reset(text.Substring(firstDegreeMark + 1, firstMinuteMark - firstDegreeMark - 1)).ParseIntegerValue(NumberStyle.Default) / 60d;

                if (!parser.AtEnd)
                    return false;
            }

            if (firstSecondMark != -1)
            {
                // Seconds may carry a fraction, and a comma is accepted as the decimal point.
                first += parser.Reset(text.Substring(firstMinuteMark + 1, firstSecondMark - firstMinuteMark - 1).Replace(',', '.')).ParseNumber() / 3600d;

                if (!parser.AtEnd)
                    return false;
            }

            second = parser.Reset(text.Substring(space + 1, secondDegreeMark - space - 1))
                .ParseIntegerValue(NumberStyle.Default);

            if (!parser.AtEnd)
                return false;

            if (secondMinuteMark != -1)
            {
                second += parser.Reset(text.Substring(secondDegreeMark + 1, secondMinuteMark - secondDegreeMark - 1)).ParseIntegerValue(NumberStyle.Default) / 60d;

                if (!parser.AtEnd)
                    return false;
            }

            if (secondSecondMark != -1)
            {
                second += parser.Reset(text.Substring(secondMinuteMark + 1, secondSecondMark - secondMinuteMark - 1).Replace(',', '.')).ParseNumber() / 3600d;

                if (!parser.AtEnd)
                    return false;
            }
        }
        catch (ParseException)
        {
            return false;
        }

        // Signs come from the hemisphere letters: 10°30'N 20°00'E parses back to latitude 10.5 and
        // longitude 20, and 20°00'E 10°30'N gives the same.
        result = firstIsLatitude
            ? new LatLon(first * firstSign, second * secondSign)
            : new LatLon(second * secondSign, first * firstSign);

        return true;
    }

    private static bool TryParseDecimal(string text, out LatLon result)
    {
        result = Invalid;

        if (text.Length == 0)
            return false;

        int comma;
        // The decimal form splits at the first comma, latitude before it and longitude after, each
        // trimmed and fully parsed. So 48.5, -3.25 gives (48.5, -3.25), with no clamping or
        // wrapping.
        if ((comma = text.IndexOf(",")) == -1)
            return false;

        var first = text.Substring(0, comma).Trim();
        var second = text.Substring(comma + 1).Trim();

        var parser = NumberParser.Create(first);
        double latitude = parser.ParseNumber();

        if (!parser.AtEnd)
            return false;

        parser.Reset(second);
        double longitude = parser.ParseNumber();

        if (!parser.AtEnd)
            return false;

        result = new LatLon(latitude, longitude);

        return true;
    }
}
