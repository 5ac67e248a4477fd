using System;
using static System.Math;

/// <summary>
/// Spherical Transverse Mercator with the semi-major axis as radius. The south-orientated form
/// measures westing and southing.
/// </summary>
internal sealed class TransverseMercatorSphere : ProjectionMethodBase
{
    readonly double scaledRadius;
    readonly double originLatitude;
    readonly double falseEasting;
    readonly double falseNorthing;
    readonly double centralMeridian;
    readonly bool south;

    public override bool IsInRange(double latitude, double longitude) =>
        IsOutOfLatitude(latitude) || IsOutOfLongitude(longitude, centralMeridian, PI / 2);

    public override Point2 Interpolate(double latitude, double longitude)
    {
        double dLon = GeorefUtil.NormalizeLongitude(longitude - centralMeridian);
        double b = Cos(latitude) * Sin(dLon);
        double east = scaledRadius * Atanh(b);
        double north = scaledRadius * (Atan2(Tan(latitude), Cos(dLon)) - originLatitude);
        return south ? new Point2(falseEasting - east, falseNorthing - north) : new Point2(falseEasting + east, falseNorthing + north);
    }

    public override Point2 Extrapolate(double easting, double northing)
    {
        double x = (south ? falseEasting - easting : easting - falseEasting) / scaledRadius;
        double d = (south ? falseNorthing - northing : northing - falseNorthing) / scaledRadius + originLatitude;
        double lat = Asin(Sin(d) / Cosh(x));
        return new Point2(GeorefUtil.NormalizeLongitude(centralMeridian + Atan2(Sinh(x), Cos(d))), lat);
    }

    public override string ToString() => south ? "TransverseMercator_South_Sphere" : "TransverseMercator_Sphere";

    internal TransverseMercatorSphere(Ellipsoid ellipsoid, IMeasurer measurer, bool southOrientated)
    {
        south = southOrientated;
        scaledRadius = ellipsoid.SemiMajorAxisValue * measurer.Measure(SlotIndex.ScaleFactor, null);
        originLatitude = measurer.Measure(SlotIndex.LatitudeOfOrigin, UnitOfMeasure.Radian);
        centralMeridian = measurer.Measure(SlotIndex.CentralMeridian, UnitOfMeasure.Radian);
        falseEasting = measurer.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
        falseNorthing = measurer.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
    }
}
