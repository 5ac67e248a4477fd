/*
 * Holds an immutable latitude and longitude bounding box that may cross the antimeridian, in which
 * case its SouthWest longitude is greater than its NorthEast longitude. The static Include starts
 * a box from a single point. The instance Include and ExtendTo grow it one point at a time, each
 * returning a new box. When a point falls outside the longitude range, the box grows on whichever
 * side gives the narrower result. GeoBoxSerializer stores the corners as two LatLon records,
 * south-west first.
 */
using System;

[Tag]
[Inline]
internal readonly partial struct GeoBox : IEquatable<GeoBox>
{
    public static readonly IDeserializer<GeoBox> Serializer = new GeoBoxSerializer();
    /// <summary>
    /// All-NaN corners mark the empty box.
    /// </summary>
    public static readonly GeoBox Empty = new(new(MathUtil.NaN, MathUtil.NaN), new(MathUtil.NaN, MathUtil.NaN));

    public readonly LatLon NorthEast;
    public readonly LatLon SouthWest;


    public double LatitudeSpan => NorthEast.Latitude - SouthWest.Latitude;

    public double LongitudeSpan
    {
        get
        {
            // A wrapping box gives a negative difference, so 360 is added: SouthWest 170 and
            // NorthEast -170 give a span of 20.
            double span = NorthEast.Longitude - SouthWest.Longitude;

            if (span < 0)
                span += 360;

            return span;
        }
    }

    [Factory]
    public static GeoBox Include(double latitude, double longitude)
    {
        latitude = LatLon.ClampLatitude(latitude);
        // With force off, only longitudes outside -180..180 are wrapped, so both 180 and -180 are
        // kept as given.
        longitude = LatLon.NormalizeLongitude(longitude, false);
        var point = new LatLon(latitude, longitude);

        return new(point, point);
    }


    [HotPath]
    public GeoBox Include(LatLon point)
    {
        if (point.IsInvalid)
            return this;

        return ExtendTo(point.Latitude, point.Longitude);
    }

    [HotPath]
    public GeoBox ExtendTo(double latitude, double longitude)
    {
        // An invalid coordinate is replaced by the south-west one, which already lies inside the
        // box, so only the other axis can grow.
        if (LatLon.IsInvalidValue(latitude))
            latitude = SouthWest.Latitude;

        if (LatLon.IsInvalidValue(longitude))
            longitude = SouthWest.Longitude;

        if (this.IsEmpty)
            return Include(latitude, longitude);

        latitude = LatLon.ClampLatitude(latitude);
        double south = MathUtil.Min(SouthWest.Latitude, latitude);
        double north = MathUtil.Max(NorthEast.Latitude, latitude);

        longitude = LatLon.NormalizeLongitude(longitude, false);

        double west = SouthWest.Longitude;
        double east = NorthEast.Longitude;

        // For a wrapping box a point is outside when it lies strictly between NorthEast and
        // SouthWest; otherwise it is outside when it lies west of SouthWest or east of NorthEast.
        if (SouthWest.Longitude > NorthEast.Longitude ? longitude > NorthEast.Longitude && longitude < SouthWest.Longitude : longitude < SouthWest.Longitude || longitude > NorthEast.Longitude)
        {
            double toEast = NorthEast.Longitude - longitude;

            if (toEast < 0)
                toEast += 360;

            double fromWest = longitude - SouthWest.Longitude;

            if (fromWest < 0)
                fromWest += 360;

            // toEast is the new width if the west edge moves, and fromWest the new width if the
            // east edge moves; the smaller wins and a tie moves the east edge. Box 10..20 with
            // point 0 gives toEast 20 and fromWest 350, so west becomes 0.
            if (toEast < fromWest)
                west = longitude;
            else
                east = longitude;
        }

        return new(new(south, west), new(north, east));
    }

    internal GeoBox(LatLon southWest, LatLon northEast)
    {
        this.SouthWest = southWest;
        this.NorthEast = northEast;
    }
}

internal sealed class GeoBoxSerializer : SerializerBase<GeoBox>
{
    public override GeoBox Read(BinaryStream2 stream)
    {
        LatLon southWest = LatLon.Serializer.Read(stream);
        LatLon northEast = LatLon.Serializer.Read(stream);

        return new GeoBox(southWest, northEast);
    }

    public override void Write(BinaryStream2 stream, GeoBox value)
    {
        LatLon.Serializer.Write(stream, value.SouthWest);
        LatLon.Serializer.Write(stream, value.NorthEast);
    }
}
