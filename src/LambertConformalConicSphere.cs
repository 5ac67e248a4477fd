/*
 * Spherical Lambert conformal conic, following the same flow as the ellipsoidal class. The
 * constructor fixes the cone constant n, the radius factor and the apex northing. Interpolate maps
 * (latitude, longitude) in radians to (easting, northing), and Extrapolate returns (longitude,
 * latitude). The eccentricity terms drop out, so t is tan(π/4 − φ/2) and m is cos φ; ComputeT is
 * static and needs no field set first. The ellipsoid supplies only the semi-major axis and the
 * unit.
 */
using static System.Math;

internal sealed class LambertConformalConicSphere : ProjectionMethodBase
{
    private readonly double _radiusFactor;
    private readonly double _falseEasting;
    private readonly double _centralMeridian;
    private readonly double _coneConstant;
    private readonly double _originNorthing;
    private readonly double _inverseRadiusFactor;
    private readonly double _inverseConeConstant;
    private readonly int _hemisphere;
    private readonly bool _isOneParallel;

    public override bool IsInRange(double latitude, double longitude) =>
        IsOutOfLatitude(latitude, _hemisphere * (PI / 2.0), 3.0 * (PI / 4.0)) || IsOutOfLongitude(longitude, _centralMeridian, PI / 2.0);

    public override Point2 Interpolate(double latitude, double longitude)
    {
        // r = F·tan(π/4 − φ/2)^n and θ = n·(λ − λ0), with the longitude difference normalized
        // first.
        double r = _radiusFactor * Pow(ComputeT(latitude), _coneConstant);
        double theta = _coneConstant * GeorefUtil.NormalizeLongitude(longitude - _centralMeridian);
        return new Point2(_falseEasting + r * Sin(theta), _originNorthing - r * Cos(theta));
    }

    public override Point2 Extrapolate(double easting, double northing)
    {
        // For a southern cone n and F are negative; negating ρ' keeps ρ'/F positive before raising
        // it to 1/n.
        double s = Sqrt(Pow(easting - _falseEasting, 2.0) + Pow(_originNorthing - northing, 2.0));
        if (_coneConstant < 0.0) s = -s;
        s = Pow(s * _inverseRadiusFactor, _inverseConeConstant);
        // On the sphere, latitude follows directly as π/2 − 2·atan(t').
        double z = PI / 2.0 - 2.0 * Atan(s);
        for (int i = 0; i < 4; ++i)
            z = PI / 2.0 - 2.0 * Atan(s);
        return new Point2(GeorefUtil.NormalizeLongitude(Atan((easting - _falseEasting) / (_originNorthing - northing)) * _inverseConeConstant + _centralMeridian), z);
    }

    public override string ToString() =>
        TextBuilder.CreateParser("LambertConic_#_Sphere").Substitute(_isOneParallel ? "1SP" : "2SP", default(TextEscaper));

    internal LambertConformalConicSphere(Ellipsoid ellipsoid, IMeasurer measurer)
    {
        double phii;
        double t1;
        double n;
        double r1;

        phii = measurer.Measure(SlotIndex.LatitudeOfOrigin, UnitOfMeasure.Radian);
        _centralMeridian = measurer.Measure(SlotIndex.LongitudeOfOrigin, UnitOfMeasure.Radian);
        _falseEasting = measurer.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
        double ffvar = measurer.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
        if (measurer.Supports(SlotIndex.StandardParallel1) && measurer.Supports(SlotIndex.StandardParallel2))
        {
            double phi1, phi2;
            phi1 = measurer.Measure(SlotIndex.StandardParallel1, UnitOfMeasure.Radian);
            phi2 = measurer.Measure(SlotIndex.StandardParallel2, UnitOfMeasure.Radian);
            r1 = Cos(phi1);
            t1 = ComputeT(phi1);
            // Two-parallel cone constant: n = (ln cosφ1 − ln cosφ2)/(ln t1 − ln t2).
            n = (Log(r1) - Log(Cos(phi2))) / (Log(t1) - Log(ComputeT(phi2)));
        }
        else
        {
            double k0v = measurer.Measure(SlotIndex.ScaleFactor, null);
            // One-parallel form: m = k0·cosφ0 and n = sinφ0. For φ0 = −45°, n is about −0.707 and
            // _hemisphere becomes −1.
            r1 = Cos(phii) * k0v;
            t1 = ComputeT(phii);
            n = Sin(phii);
            _isOneParallel = true;
        }

        _inverseConeConstant = 1.0 / n;
        _radiusFactor = ellipsoid.SemiMajorAxisValue * r1 * _inverseConeConstant / Pow(t1, n);
        _inverseRadiusFactor = 1.0 / _radiusFactor;
        // The apex lies F·t0^n above the false northing, so (φ0, λ0) maps to (FE, FN).
        _originNorthing = ffvar + _radiusFactor * Pow(ComputeT(phii), n);
        _hemisphere = Sign(n);
        _coneConstant = n;
    }

    /// <summary>
    /// Max keeps t non-negative when rounding near the pole gives a tiny negative tangent.
    /// </summary>
    private static double ComputeT(double latitude) => Max(0.0, Tan(PI / 4.0 - latitude / 2.0));
}
