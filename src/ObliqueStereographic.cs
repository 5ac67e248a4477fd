/*
 * Oblique stereographic projection on an ellipsoid, done as a double projection. Latitudes are
 * first mapped conformally onto a sphere using constants n and c, then projected stereographically
 * from the conformal origin latitude χ0. The constructor computes n, c, χ0 and the scaled diameter
 * 2·R·k0, with R = sqrt(ρν) at the origin. Interpolate maps (latitude, longitude) in radians to
 * (easting, northing); Extrapolate goes back through the sphere, refines latitude iteratively and
 * returns (longitude, latitude).
 */
using static System.Math;

internal sealed class ObliqueStereographic : ProjectionMethodBase
{
    private readonly double _conformalC;
    private readonly double _chi0;
    private readonly double _cosChi0;
    private readonly double _eccentricity;
    private readonly double _eccentricitySquared;
    private readonly double _falseEasting;
    private readonly double _falseNorthing;
    private readonly double _centralMeridian;
    private readonly double _conformalN;
    private readonly double _originLatitude;
    private readonly double _scaledDiameter;
    private readonly double _sinChi0;

    public override bool IsInRange(double latitude, double longitude) =>
        IsOutOfLatitude(latitude, _originLatitude, PI / 2.0) || IsOutOfLongitude(longitude, _centralMeridian, PI / 2.0);

    public override Point2 Interpolate(double latitude, double longitude)
    {
        double s = Sin(latitude);
        double x, y;
        // w = c·(S1·S2^e)^n, where S1 = (1 + sinφ)/(1 − sinφ) and S2 = (1 − e sinφ)/(1 + e sinφ).
        // Then sinχ = (w − 1)/(w + 1) and Λ = n·Δλ.
        double r = _conformalC * Pow((1.0 + s) / (1.0 - s) * Pow((1.0 - _eccentricity * s) / (1.0 + _eccentricity * s), _eccentricity), _conformalN);
        double t = _conformalN * GeorefUtil.NormalizeLongitude(longitude - _centralMeridian);
        double z;
        double ts = (r - 1.0) / (r + 1.0);
        double tsp = Sqrt(1.0 - ts * ts);
        z = Cos(t);

        // B = 1 + sinχ sinχ0 + cosχ cosχ0 cosΛ. At the origin χ = χ0 and Λ = 0, so B = 2 and the
        // point lands on (FE, FN).
        double su = 1.0 + ts * _sinChi0 + tsp * _cosChi0 * z;
        x = _falseEasting + _scaledDiameter * tsp * Sin(t) / su;
        y = _falseNorthing + _scaledDiameter * (ts * _cosChi0 - tsp * _sinChi0 * z) / su;
        return new Point2(x, y);
    }

    public override Point2 Extrapolate(double easting, double northing)
    {
        easting -= _falseEasting;
        northing -= _falseNorthing;
        // g = 2Rk0·tan(π/4 − χ0/2) and h = 4Rk0·tanχ0 + g. Then i = atan2(E', h + N') and j =
        // atan2(E', g − N') − i give Λ = j + 2i.
        double psi0 = _scaledDiameter * Tan(PI / 4.0 - _chi0 / 2.0);
        double psi1 = 2.0 * _scaledDiameter * Tan(_chi0) + psi0;
        double psi2 = Atan2(easting, psi1 + northing);
        double psi3 = Atan2(easting, psi0 - northing) - psi2;
        double lambda = GeorefUtil.NormalizeLongitude((psi3 + 2.0 * psi2) / _conformalN + _centralMeridian);
        // χ = χ0 + 2·atan2(N' − E'·tan(j/2), 2Rk0). Then ψ = ln((1 + sinχ)/(c(1 − sinχ)))/(2n),
        // and 2·atan(e^ψ) − π/2 serves as the starting latitude.
        double si = Sin(_chi0 + 2.0 * Atan2(northing - easting * Tan(psi3 / 2.0), _scaledDiameter));
        double ts = 0.5 * Log((1.0 + si) / (_conformalC * (1.0 - si))) / _conformalN;
        double phi = 2.0 * Atan(Exp(ts)) - PI / 2.0;
        for (int i = 0; i < 4; ++i)
        {
            double p = Sin(phi);
            double tp = Tan(PI / 4.0 + phi / 2.0) * Pow((1.0 - _eccentricity * p) / (1.0 + _eccentricity * p), _eccentricity / 2.0);
            // Each step is φ −= (ψi − ψ)·cosφ·(1 − e² sin²φ)/(1 − e²), where ψi is the isometric
            // latitude of the current φ. The loop runs four fixed steps with no convergence test.
            phi -= (Log(tp) - ts) * Cos(phi) * (1.0 - _eccentricitySquared * p * p) / (1.0 - _eccentricitySquared);
        }

        return new Point2(lambda, phi);
    }

    public override string ToString() => "ObliqueStereographic";

    internal ObliqueStereographic(Ellipsoid ellipsoid, IMeasurer measurer)
    {
        _eccentricity = ellipsoid.Eccentricity;
        _eccentricitySquared = ellipsoid.EccentricitySquared;
        _originLatitude = measurer.Measure(SlotIndex.LatitudeOfOrigin, UnitOfMeasure.Radian);
        _centralMeridian = measurer.Measure(SlotIndex.LongitudeOfOrigin, UnitOfMeasure.Radian);
        _falseEasting = measurer.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
        _falseNorthing = measurer.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);

        double x, y, sp, rs, s;
        double kw = measurer.Measure(SlotIndex.ScaleFactor, null);
        double sinth = Sin(_originLatitude);
        double r1 = (1.0 + sinth) / (1.0 - sinth);
        rs = (1.0 - _eccentricity * sinth) / (1.0 + _eccentricity * sinth);
        // n = sqrt(1 + e² cos⁴φ0/(1 − e²)). sp = (S1·S2^e)^n at the origin, and c is derived from
        // it so that c·sp yields χ0.
        _conformalN = Sqrt(1.0 + _eccentricitySquared * Pow(Cos(_originLatitude), 4.0) / (1.0 - _eccentricitySquared));
        sp = Pow(r1 * Pow(rs, _eccentricity), _conformalN);
        s = (sp - 1.0) / (sp + 1.0);
        _conformalC = (_conformalN + sinth) * (1.0 - s) / ((_conformalN - sinth) * (1.0 + s));

        double w = _conformalC * sp;
        _chi0 = Asin((w - 1.0) / (w + 1.0));
        _sinChi0 = Sin(_chi0);
        _cosChi0 = Cos(_chi0);
        x = ellipsoid.MeridionalRadius(_originLatitude);
        y = ellipsoid.PrimeVerticalRadius(_originLatitude);
        // R = sqrt(ρν), from the meridional and prime-vertical radii at φ0, then doubled and
        // scaled by k0.
        _scaledDiameter = 2.0 * Sqrt(x * y) * kw;
    }
}
