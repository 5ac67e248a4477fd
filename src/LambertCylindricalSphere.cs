/*
 * Spherical Lambert cylindrical equal-area projection. Easting is FE + R·k·Δλ and northing is FN +
 * R·sinφ/k, where k is the cosine of the standard parallel; Extrapolate inverts both in closed
 * form.
 */
using static System.Math;

internal sealed class LambertCylindricalSphere : ProjectionMethodBase
{
    private readonly double _radius;
    private readonly double _falseEasting;
    private readonly double _falseNorthing;
    private readonly double _scale;
    private readonly double _centralMeridian;

    public override Point2 Interpolate(double latitude, double longitude)
    {
        double s = Sin(latitude);
        // Northing is R·sin(lat)/k: the ellipsoid's q/2 is sin(lat) on the sphere.
        return new Point2(_falseEasting + _scale * GeorefUtil.NormalizeLongitude(longitude - _centralMeridian) * _radius, _falseNorthing + s / _scale * _radius);
    }

    public override Point2 Extrapolate(double easting, double northing)
    {
        // The sine of latitude is k(N - FN)/R; outside [-1, 1] Asin gives NaN. The result is
        // (longitude, latitude).
        double z = Asin((northing - _falseNorthing) * _scale / _radius);
        return new Point2(GeorefUtil.NormalizeLongitude(_centralMeridian + (easting - _falseEasting) / _radius / _scale), z);
    }

    public override string ToString() => "LambertCylindrical_Sphere";

    internal LambertCylindricalSphere(Ellipsoid ellipsoid, IMeasurer measurer)
    {
        _radius = ellipsoid.SemiMajorAxisValue;
        double stdpar = measurer.Measure(SlotIndex.StandardParallel1, UnitOfMeasure.Radian);
        _centralMeridian = measurer.Measure(SlotIndex.LongitudeOfOrigin, UnitOfMeasure.Radian);
        _falseEasting = measurer.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
        _falseNorthing = measurer.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
        // For a standard parallel of 60°, k is 0.5, so longitude distances are halved and
        // northings doubled. At 90°, k is 0 and both directions divide by it.
        _scale = Cos(stdpar);
    }
}
