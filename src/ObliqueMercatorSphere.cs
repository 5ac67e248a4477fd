/*
 * Spherical Hotine oblique Mercator, with the structure of the ellipsoidal class but B = 1 and no
 * eccentricity terms. The constructor fixes A = R·k0, H, γ0, the natural-origin longitude λ0, the
 * centre offset and the variant. Interpolate builds skew coordinates (u, v) and rotates them by
 * the rectified grid angle into (easting, northing). Extrapolate reverses the rotation and offset
 * and returns (longitude, latitude) in closed form.
 */
using static System.Math;

internal sealed class ObliqueMercatorSphere : ProjectionMethodBase
{
    private readonly double _scaledRadius;
    private readonly double _cosGridAngle;
    private readonly double _cosGamma0;
    private readonly double _falseEasting;
    private readonly double _falseNorthing;
    private readonly double _eConstant;
    private readonly double _centerLongitude;
    private readonly double _originLongitude;
    private readonly double _sinGridAngle;
    private readonly double _sinGamma0;
    private readonly double _centerOffset;
    private readonly int _variant;

    public override bool IsInRange(double latitude, double longitude) =>
        IsOutOfLatitude(latitude, 0.0, PI / 2.0) || IsOutOfLongitude(longitude, _originLongitude, 1.17809724509617);

    public override Point2 Interpolate(double latitude, double longitude)
    {
        double x, y, vv, s, us, q, u, v;
        double bp = GeorefUtil.NormalizeLongitude(longitude - _originLongitude);
        double deltaLambda = bp;
        x = Tan(PI / 4.0 - latitude / 2.0);
        // Q = H/tan(π/4 − φ/2); S and T are the half difference and half sum of Q and 1/Q.
        y = _eConstant / x;
        double ry = 1.0 / y;
        vv = (y - ry) / 2.0;
        s = (y + ry) / 2.0;
        us = Sin(deltaLambda);
        // U = (S sinγ0 − V cosγ0)/T with V = sin Δλ. Then v = A·ln((1 − U)/(1 + U))/2 and u =
        // A·atan2(S cosγ0 + V sinγ0, cos Δλ).
        q = (vv * _sinGamma0 - us * _cosGamma0) / s;
        v = _scaledRadius * Log((1.0 - q) / (1.0 + q)) / 2.0;
        u = _scaledRadius * Atan2(vv * _cosGamma0 + us * _sinGamma0, Cos(bp));

        // Variant 0 measures u from the natural origin. Variant 1 subtracts uc. Variant 2 gives u
        // = 0 on the centre longitude and elsewhere subtracts uc signed by Δλ.
        switch (_variant)
        {
            case 1: u -= _centerOffset; break;
            case 2:
                if (MathUtil.AreClose(longitude, _centerLongitude)) u = 0.0;
                else u -= _centerOffset * Sign(bp);
                break;
        }

        return new Point2(v * _cosGridAngle + u * _sinGridAngle + _falseEasting, u * _cosGridAngle - v * _sinGridAngle + _falseNorthing);
    }

    public override Point2 Extrapolate(double easting, double northing)
    {
        easting -= _falseEasting;
        northing -= _falseNorthing;
        double v = easting * _cosGridAngle - northing * _sinGridAngle;
        double u = easting * _sinGridAngle + northing * _cosGridAngle;
        // Adding uc back for variants 1 and 2 mirrors Interpolate, before solving Q' = exp(−v/A)
        // and U'.
        if (_variant != 0) u += _centerOffset;
        double q = Exp(-v / _scaledRadius);
        double s, sp, us, tq;
        double rq = 1.0 / q;
        sp = (q - rq) / 2.0;
        s = (q + rq) / 2.0;
        double dlon = u / _scaledRadius;
        us = Sin(dlon);
        tq = (sp * _sinGamma0 + us * _cosGamma0) / s;
        // t' = H/sqrt((1 + U')/(1 − U')) gives latitude directly as π/2 − 2·atan t'.
        double ts = _eConstant / Sqrt((1.0 + tq) / (1.0 - tq));
        double z = PI / 2.0 - 2.0 * Atan(ts);
        return new Point2(GeorefUtil.NormalizeLongitude(_originLongitude - Atan2(sp * _cosGamma0 - us * _sinGamma0, Cos(dlon))), z);
    }

    public override string ToString()
    {
        switch (_variant)
        {
            case 0: return "ObliqueMercator_A_Sphere";
            case 1: return "ObliqueMercator_B_Sphere";
            default: return "ObliqueMercator_B90_Sphere";
        }
    }

    internal ObliqueMercatorSphere(Ellipsoid ellipsoid, IMeasurer measurer, int yxindex)
    {
        double radius = ellipsoid.SemiMajorAxisValue;
        double lat0 = measurer.Measure(SlotIndex.LatitudeOfOrigin, UnitOfMeasure.Radian);
        double u0;
        double kw = measurer.Measure(SlotIndex.ScaleFactor, null);
        double alpha = measurer.Measure(SlotIndex.Azimuth, UnitOfMeasure.Radian);
        _centerLongitude = measurer.Measure(SlotIndex.LongitudeOfOrigin, UnitOfMeasure.Radian);
        double gamma = measurer.Measure(SlotIndex.RectifiedGridAngle, UnitOfMeasure.Radian);
        _falseEasting = measurer.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
        _falseNorthing = measurer.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
        double t0, y1, y2, m, ls;
        double c0 = Cos(lat0);
        _scaledRadius = radius * kw;
        t0 = Tan(PI / 4.0 - lat0 / 2.0);
        // D = 1/cosφc and F = D + sqrt(D² − 1), signed by φc. At φc = 0: D = 1, F = 1, H =
        // tan(π/4) = 1 and G = 0, so λ0 equals λc.
        y1 = 1.0 / c0;
        double h = Sqrt(Max(0.0, y1 * y1 - 1.0));
        y2 = y1 + h * Sign(lat0);
        _eConstant = y2 * t0;
        ls = (y2 - 1.0 / y2) / 2.0;
        // γ0 = asin(sin αc / D); the asin argument used for λ0 is clamped to [−1, 1].
        m = Asin(Sin(alpha) / y1);
        _originLongitude = _centerLongitude - Asin(Max(-1.0, Min(1.0, ls * Tan(m))));

        // yxindex 0 keeps variant A. Otherwise, an azimuth near π/2 gives variant 2 with uc = A(λc
        // − λ0), and any other azimuth gives variant 1 with uc = A·atan2(sqrt(D² − 1), cos
        // αc)·sign φc.
        if (yxindex == 0) u0 = 0.0;
        else if (MathUtil.AreClose(PI / 2.0, alpha))
        {
            yxindex = 2;
            u0 = _scaledRadius * (_centerLongitude - _originLongitude);
        }
        else
        {
            yxindex = 1;
            u0 = _scaledRadius * Atan2(h, Cos(alpha)) * Sign(lat0);
        }

        _variant = yxindex;
        _cosGridAngle = Cos(gamma);
        _sinGridAngle = Sin(gamma);
        _cosGamma0 = Cos(m);
        _sinGamma0 = Sin(m);
        // Sign(φc) is 0 at the equator, so uc is 0 there in every variant.
        _centerOffset = Abs(u0) * Sign(lat0);
    }
}
