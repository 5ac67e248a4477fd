/*
 * Spherical oblique stereographic projection using the ellipsoidal double-projection formulas with
 * n = 1 and no eccentricity terms. The constructor computes c, the origin latitude χ0 on the
 * projection sphere, and the scaled diameter 2·k0·sqrt(ρν) from the ellipsoid radii at the origin.
 * Interpolate maps (latitude, longitude) in radians to (easting, northing), and Extrapolate
 * returns (longitude, latitude).
 */
using static System.Math;

internal sealed class ObliqueStereographicSphere : ProjectionMethodBase
{
    private readonly double _conformalC;
    private readonly double _chi0;
    private readonly double _cosChi0;
    private readonly double _falseEasting;
    private readonly double _falseNorthing;
    private readonly double _centralMeridian;
    private readonly double _originLatitude;
    private readonly double _scaledDiameter;
    private readonly double _sinChi0;

    public override bool IsInRange(double latitude, double longitude) =>
        IsOutOfLatitude(latitude, _originLatitude, PI / 2.0) || IsOutOfLongitude(longitude, _centralMeridian, PI / 2.0);

    public override Point2 Interpolate(double latitude, double longitude)
    {
        double x, y;
        double s = Sin(latitude);
        // w = c·(1 + sinφ)/(1 − sinφ). With c = 1, sinχ = (w − 1)/(w + 1) reduces to sinφ, so χ
        // equals φ.
        double r = _conformalC * (1.0 + s) / (1.0 - s);
        double t = GeorefUtil.NormalizeLongitude(longitude - _centralMeridian);
        double ts = (r - 1.0) / (r + 1.0);
        double tsp = Sqrt(1.0 - ts * ts);
        double z = Cos(t);

        // At the origin χ = χ0 and Λ = 0, so B = 2 and the result is (FE, FN).
        double su = 1.0 + ts * _sinChi0 + tsp * _cosChi0 * z;
        x = _falseEasting + _scaledDiameter * tsp * Sin(t) / su;
        y = _falseNorthing + _scaledDiameter * (ts * _cosChi0 - tsp * _sinChi0 * z) / su;
        return new Point2(x, y);
    }

    public override Point2 Extrapolate(double easting, double northing)
    {
        easting -= _falseEasting;
        northing -= _falseNorthing;
        double psi0 = _scaledDiameter * Tan(PI / 4.0 - _chi0 / 2.0);
        double psi1 = 2.0 * _scaledDiameter * Tan(_chi0) + psi0;
        // This is the ellipsoidal inverse with n = 1: Λ = j + 2i and χ = χ0 + 2·atan2(N' −
        // E'·tan(j/2), 2Rk0).
        double psi2 = Atan2(easting, psi1 + northing);
        double psi3 = Atan2(easting, psi0 - northing) - psi2;
        double lambda = GeorefUtil.NormalizeLongitude((psi3 + 2.0 * psi2) / 1.0 + _centralMeridian);
        double si = Sin(_chi0 + 2.0 * Atan2(northing - easting * Tan(psi3 / 2.0), _scaledDiameter));
        double ts = 0.5 * Log((1.0 + si) / (_conformalC * (1.0 - si))) / 1.0;
        // The start value gives tan(π/4 + φ/2) = e^ψ, so each loop step changes φ only by a
        // rounding-sized amount.
        double phi = 2.0 * Atan(Exp(ts)) - PI / 2.0;
        for (int i = 0; i < 4; ++i)
        {
            double p = Sin(phi);
            double tp = Tan(PI / 4.0 + phi / 2.0) / Pow((1.0 + 0.0 * p) / (1.0 - 0.0 * p), 0.0 / 2.0);
            phi -= (Log(tp) - ts) * Cos(phi) * (1.0 - 0.0 * p * p) / 1.0;
        }
        return new Point2(lambda, phi);
    }

    public override string ToString() => "ObliqueStereographic_Sphere";

    internal ObliqueStereographicSphere(Ellipsoid ellipsoid, IMeasurer measurer)
    {
        _originLatitude = measurer.Measure(SlotIndex.LatitudeOfOrigin, UnitOfMeasure.Radian);
        _centralMeridian = measurer.Measure(SlotIndex.LongitudeOfOrigin, UnitOfMeasure.Radian);
        _falseEasting = measurer.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
        _falseNorthing = measurer.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);

        double x, y, rs, s;
        double kw = measurer.Measure(SlotIndex.ScaleFactor, null);
        double sinth = Sin(_originLatitude);
        rs = (1.0 + sinth) / (1.0 - sinth);
        s = (rs - 1.0) / (rs + 1.0);
        // With s = sinφ0 and rs = (1 + sinφ0)/(1 − sinφ0), c works out to 1 up to rounding. So w =
        // rs and χ0 = asin(sinφ0) = φ0.
        _conformalC = (1.0 + sinth) * (1.0 - s) / ((1.0 - sinth) * (1.0 + s));
        double w = _conformalC * rs;
        _chi0 = Asin((w - 1.0) / (w + 1.0));
        _sinChi0 = Sin(_chi0);
        _cosChi0 = Cos(_chi0);
        x = ellipsoid.MeridionalRadius(_originLatitude);
        y = ellipsoid.PrimeVerticalRadius(_originLatitude);
        // R = sqrt(ρν) from the ellipsoid's radii at φ0, so the projection sphere matches the
        // ellipsoid's mean curvature at the origin.
        _scaledDiameter = 2.0 * Sqrt(x * y) * kw;
    }
}
