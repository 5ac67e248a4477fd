/*
 * Converts between geodetic coordinates and grid coordinates on a Lambert conformal conic over an
 * ellipsoid. The constructor reads the parameters once through the measurer, picks the one- or
 * two-parallel form, and stores the cone constant n, the radius factor F and the northing of the
 * cone apex. Interpolate maps latitude and longitude in radians to (easting, northing), and
 * Extrapolate maps them back to (longitude, latitude). Both use ComputeT, which reads the
 * eccentricity fields, so the constructor fills those before any ComputeT call.
 */
using static System.Math;

internal sealed class LambertConformalConic : ProjectionMethodBase
{
    private readonly double _radiusFactor;
    private readonly double _eccentricity;
    private readonly double _halfEccentricity;
    private readonly double _falseEasting;
    private readonly double _centralMeridian;
    private readonly double _coneConstant;
    private readonly double _originNorthing;
    private readonly double _inverseRadiusFactor;
    private readonly double _inverseConeConstant;
    private readonly int _hemisphere;
    private readonly bool _isOneParallel;

    /// <summary>
    /// Checks latitude against the pole on the cone's side (+π/2 when n is positive, −π/2 when
    /// negative) with a span of 3π/4, and longitude against the central meridian with a span of
    /// π/2.
    /// </summary>
    public override bool IsInRange(double latitude, double longitude) =>
        IsOutOfLatitude(latitude, _hemisphere * (PI / 2.0), 3.0 * (PI / 4.0)) || IsOutOfLongitude(longitude, _centralMeridian, PI / 2.0);

    public override Point2 Interpolate(double latitude, double longitude)
    {
        // The radius from the apex is F·t^n; t is 0 at the pole on the cone's side, so r is 0
        // there when n > 0.
        double r = _radiusFactor * Pow(ComputeT(latitude), _coneConstant);
        double theta = _coneConstant * GeorefUtil.NormalizeLongitude(longitude - _centralMeridian);
        return new Point2(_falseEasting + r * Sin(theta), _originNorthing - r * Cos(theta));
    }

    public override Point2 Extrapolate(double easting, double northing)
    {
        // Recovers the radius ρ' as the distance from (FE, apex northing). For a southern cone n
        // and F are negative, and the sign flip keeps ρ'/F positive before the 1/n power.
        double s = Sqrt(Pow(easting - _falseEasting, 2.0) + Pow(_originNorthing - northing, 2.0));
        if (_coneConstant < 0.0) s = -s;
        s = Pow(s * _inverseRadiusFactor, _inverseConeConstant);
        // The start value is the spherical latitude for t'. The loop then refines φ = π/2 −
        // 2·atan(t'·((1 − e·sinφ)/(1 + e·sinφ))^(e/2)) exactly four times, with no convergence
        // test.
        double z = PI / 2.0 - 2.0 * Atan(s);
        for (int i = 0; i < 4; ++i)
            z = PI / 2.0 - 2.0 * Atan(s *
                                      Pow((1.0 - _eccentricity * Sin(z)) / (1.0 + _eccentricity * Sin(z)), _halfEccentricity));
        // Longitude is atan(ΔE/ΔN)/n plus the central meridian; the latitude z is returned second.
        return new Point2(GeorefUtil.NormalizeLongitude(Atan((easting - _falseEasting) / (_originNorthing - northing)) * _inverseConeConstant + _centralMeridian), z);
    }

    public override string ToString() =>
        TextBuilder.CreateParser("LambertConic_#").Substitute(_isOneParallel ? "1SP" : "2SP", default(TextEscaper));

    internal LambertConformalConic(Ellipsoid ellipsoid, IMeasurer measurer)
    {
        double phii;
        double t1, t2;
        double n;
        double m1, m2;
        double od2;

        _eccentricity = ellipsoid.Eccentricity;
        phii = measurer.Measure(SlotIndex.LatitudeOfOrigin, UnitOfMeasure.Radian);
        _centralMeridian = measurer.Measure(SlotIndex.LongitudeOfOrigin, UnitOfMeasure.Radian);
        _falseEasting = measurer.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
        od2 = measurer.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
        _halfEccentricity = _eccentricity * 0.5;
        // If both standard parallels are present, the two-parallel form is used; otherwise the
        // latitude of origin and the scale factor are used.
        if (measurer.Supports(SlotIndex.StandardParallel1) && measurer.Supports(SlotIndex.StandardParallel2))
        {
            double phi1, phi2;
            phi1 = measurer.Measure(SlotIndex.StandardParallel1, UnitOfMeasure.Radian);
            phi2 = measurer.Measure(SlotIndex.StandardParallel2, UnitOfMeasure.Radian);
            // For each parallel, m = cosφ/sqrt(1 − e²·sin²φ). The cone constant n is the ratio of
            // the log differences of m and of t between the two parallels.
            m1 = Cos(phi1) / Sqrt(1.0 - ellipsoid.EccentricitySquared * Pow(Sin(phi1), 2.0));
            m2 = Cos(phi2) / Sqrt(1.0 - ellipsoid.EccentricitySquared * Pow(Sin(phi2), 2.0));
            t1 = ComputeT(phi1);
            t2 = ComputeT(phi2);
            n = (Log(m1) - Log(m2)) / (Log(t1) - Log(t2));
        }
        else
        {
            double k0 = measurer.Measure(SlotIndex.ScaleFactor, null);
            // In the one-parallel form, m at the origin is multiplied by k0 and n = sin φ0. For φ0
            // = 30°, n is 0.5 and the stored inverse is 2.
            m1 = Cos(phii) / Sqrt(1.0 - ellipsoid.EccentricitySquared * Pow(Sin(phii), 2.0)) * k0;
            t1 = ComputeT(phii);
            n = Sin(phii);
            _isOneParallel = true;
        }

        _inverseConeConstant = 1.0 / n;
        // The stored factor is a·m1/(n·t1^n). The apex northing is FN + F·t0^n, so (φ0, λ0) maps
        // to the false northing on the central meridian.
        _radiusFactor = ellipsoid.SemiMajorAxisValue * m1 * _inverseConeConstant / Pow(t1, n);
        _inverseRadiusFactor = 1.0 / _radiusFactor;
        _originNorthing = od2 + _radiusFactor * Pow(ComputeT(phii), n);
        // The sign of n: +1 for a northern cone, −1 for a southern one, 0 if n is 0.
        _hemisphere = Sign(n);
        _coneConstant = n;
    }

    private double ComputeT(double latitude)
    {
        // t = tan(π/4 − φ/2)/((1 − e·sinφ)/(1 + e·sinφ))^(e/2), clamped at 0 so that rounding near
        // φ = π/2 does not hand Pow a negative base.
        return Max(0.0, Tan(PI / 4.0 - latitude / 2.0) /
                        Pow((1.0 - _eccentricity * Sin(latitude)) / (1.0 + _eccentricity * Sin(latitude)), _halfEccentricity));
    }
}
