using System;
using static System.Math;

/// <summary>
/// Ellipsoidal Transverse Mercator (Gauss-Krüger), by Krüger's series in the third flattening n
/// to order n⁴, which stays within a millimetre for a few thousand kilometres from the central
/// meridian. The south-orientated form measures westing and southing.
/// </summary>
internal sealed class TransverseMercatorProjection : ProjectionMethodBase
{
    readonly double scaledRadius;
    readonly double e;
    readonly double originNorthing;
    readonly double falseEasting;
    readonly double falseNorthing;
    readonly double centralMeridian;
    readonly bool south;
    readonly double[] alpha;
    readonly double[] beta;
    readonly double[] delta;

    public override bool IsInRange(double latitude, double longitude) =>
        IsOutOfLatitude(latitude) || IsOutOfLongitude(longitude, centralMeridian, PI / 2);

    public override Point2 Interpolate(double latitude, double longitude)
    {
        Point2 p = Gauss(latitude, GeorefUtil.NormalizeLongitude(longitude - centralMeridian));
        double east = scaledRadius * p.X;
        double north = scaledRadius * p.Y - originNorthing;
        return south ? new Point2(falseEasting - east, falseNorthing - north) : new Point2(falseEasting + east, falseNorthing + north);
    }

    public override Point2 Extrapolate(double easting, double northing)
    {
        double east = south ? falseEasting - easting : easting - falseEasting;
        double north = south ? falseNorthing - northing : northing - falseNorthing;
        double xi = (north + originNorthing) / scaledRadius;
        double eta = east / scaledRadius;
        double xi1 = xi, eta1 = eta;
        for (int j = 1; j <= 4; j++)
        {
            xi1 -= beta[j - 1] * Sin(2 * j * xi) * Cosh(2 * j * eta);
            eta1 -= beta[j - 1] * Cos(2 * j * xi) * Sinh(2 * j * eta);
        }
        // χ is the conformal latitude; the δ series turns it into the geodetic latitude.
        double chi = Asin(Sin(xi1) / Cosh(eta1));
        double lat = chi;
        for (int j = 1; j <= 4; j++)
            lat += delta[j - 1] * Sin(2 * j * chi);
        return new Point2(GeorefUtil.NormalizeLongitude(centralMeridian + Atan2(Sinh(eta1), Cos(xi1))), lat);
    }

    public override string ToString() => south ? "TransverseMercator_South" : "TransverseMercator";

    /// <summary>(η, ξ) on the unit rectifying sphere for a latitude and a longitude from the central meridian.</summary>
    Point2 Gauss(double latitude, double dLon)
    {
        double s = Sin(latitude);
        double t = Sinh(Atanh(s) - e * Atanh(e * s));
        double xi1 = Atan2(t, Cos(dLon));
        double eta1 = Atanh(Sin(dLon) / Sqrt(1 + t * t));
        double xi = xi1, eta = eta1;
        for (int j = 1; j <= 4; j++)
        {
            xi += alpha[j - 1] * Sin(2 * j * xi1) * Cosh(2 * j * eta1);
            eta += alpha[j - 1] * Cos(2 * j * xi1) * Sinh(2 * j * eta1);
        }
        return new Point2(eta, xi);
    }

    internal TransverseMercatorProjection(Ellipsoid ellipsoid, IMeasurer measurer, bool southOrientated)
    {
        south = southOrientated;
        double f = ellipsoid.Flattening;
        double n = f / (2 - f), n2 = n * n, n3 = n2 * n, n4 = n2 * n2;
        e = Sqrt(ellipsoid.EccentricitySquared);
        double k0 = measurer.Measure(SlotIndex.ScaleFactor, null);
        // A is the radius of the rectifying sphere: a quarter meridian is A·π/2.
        scaledRadius = k0 * ellipsoid.SemiMajorAxisValue / (1 + n) * (1 + n2 / 4 + n4 / 64);
        alpha = new[] { n / 2 - 2 * n2 / 3 + 5 * n3 / 16 + 41 * n4 / 180, 13 * n2 / 48 - 3 * n3 / 5 + 557 * n4 / 1440, 61 * n3 / 240 - 103 * n4 / 140, 49561 * n4 / 161280 };
        beta = new[] { n / 2 - 2 * n2 / 3 + 37 * n3 / 96 - n4 / 360, n2 / 48 + n3 / 15 - 437 * n4 / 1440, 17 * n3 / 480 - 37 * n4 / 840, 4397 * n4 / 161280 };
        delta = new[] { 2 * n - 2 * n2 / 3 - 2 * n3 + 116 * n4 / 45, 7 * n2 / 3 - 8 * n3 / 5 - 227 * n4 / 45, 56 * n3 / 15 - 136 * n4 / 35, 4279 * n4 / 630 };
        centralMeridian = measurer.Measure(SlotIndex.CentralMeridian, UnitOfMeasure.Radian);
        falseEasting = measurer.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
        falseNorthing = measurer.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
        // The scaled meridian arc to the latitude of origin, which maps to the false northing.
        originNorthing = scaledRadius * Gauss(measurer.Measure(SlotIndex.LatitudeOfOrigin, UnitOfMeasure.Radian), 0.0).Y;
    }
}
