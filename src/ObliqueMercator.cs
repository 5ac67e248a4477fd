/*
 * Hotine oblique Mercator on an ellipsoid. The constructor reduces the ellipsoid to constants B, A
 * (stored as _scaledRadius), H (_eConstant), the initial-line angle γ0 and the natural-origin
 * longitude λ0. It also picks a variant that decides whether u is measured from the natural origin
 * or from the projection centre. Interpolate builds skew coordinates (u, v) and rotates them by
 * the rectified grid angle into (easting, northing). Extrapolate undoes the rotation and offset,
 * solves back through t and the inverse series, and returns (longitude, latitude).
 */
using static System.Math;

internal sealed class ObliqueMercator : ProjectionMethodBase
{
    private readonly double _scaledRadius;
    private readonly double _bConstant;
    private readonly DoubleVector4 _latitudeSeries;
    private readonly double _cosGridAngle;
    private readonly double _cosGamma0;
    private readonly double _eccentricity;
    private readonly double _falseEasting;
    private readonly double _falseNorthing;
    private readonly double _eConstant;
    private readonly double _centerLongitude;
    private readonly double _originLongitude;
    private readonly double _sinGridAngle;
    private readonly double _sinGamma0;
    private readonly double _centerOffset;
    private readonly int _variant;

    /// <summary>
    /// Checks latitude around the equator with a span of π/2, and longitude around the
    /// natural-origin longitude λ0 rather than the centre longitude.
    /// </summary>
    public override bool IsInRange(double latitude, double longitude) =>
        IsOutOfLatitude(latitude, 0.0, PI / 2.0) || IsOutOfLongitude(longitude, _originLongitude, 1.17809724509617);

    public override Point2 Interpolate(double latitude, double longitude)
    {
        double x, y, vv, s, us, q, u, v;
        double bp = GeorefUtil.NormalizeLongitude(longitude - _originLongitude);
        double deltaLambda = _bConstant * bp;
        double su = _eccentricity * Sin(latitude);
        // t = tan(π/4 − φ/2)/((1 − e sinφ)/(1 + e sinφ))^(e/2). Then Q = H/t^B, and S and T are
        // the half difference and half sum of Q and 1/Q.
        x = Tan(PI / 4.0 - latitude / 2.0) / Pow((1.0 - su) / (1.0 + su), _eccentricity / 2.0);
        y = _eConstant / Pow(x, _bConstant);
        double ry = 1.0 / y;
        vv = (y - ry) / 2.0;
        s = (y + ry) / 2.0;
        us = Sin(deltaLambda);
        // U = (S·sinγ0 − V·cosγ0)/T with V = sin(BΔλ). Then v = A·ln((1 − U)/(1 + U))/(2B) and u =
        // A·atan2(S cosγ0 + V sinγ0, cos BΔλ)/B.
        q = (vv * _sinGamma0 - us * _cosGamma0) / s;
        v = _scaledRadius * Log((1.0 - q) / (1.0 + q)) / (2.0 * _bConstant);
        u = _scaledRadius * Atan2(vv * _cosGamma0 + us * _sinGamma0, Cos(deltaLambda)) / _bConstant;
        // Variant 0 keeps u measured from the natural origin. Variant 1 subtracts the centre
        // offset uc. Variant 2 sets u to 0 on the centre longitude and otherwise subtracts uc
        // signed by Δλ.
        switch (_variant)
        {
            case 1:
                u -= _centerOffset;
                break;
            case 2:
                if (MathUtil.AreClose(longitude, _centerLongitude)) u = 0.0;
                else u -= _centerOffset * Sign(bp);
                break;
        }

        // Rotates by the rectified grid angle γc: E = v cosγc + u sinγc + FE and N = u cosγc − v
        // sinγc + FN.
        return new Point2(v * _cosGridAngle + u * _sinGridAngle + _falseEasting, u * _cosGridAngle - v * _sinGridAngle + _falseNorthing);
    }

    public override Point2 Extrapolate(double easting, double northing)
    {
        easting -= _falseEasting;
        northing -= _falseNorthing;
        // Applies the inverse rotation by γc; uc is then added back for variants 1 and 2,
        // mirroring the subtraction in Interpolate.
        double v = easting * _cosGridAngle - northing * _sinGridAngle;
        double u = easting * _sinGridAngle + northing * _cosGridAngle;
        if (_variant != 0) u += _centerOffset;
        // Q' = exp(−Bv/A), and U' = (V' cosγ0 + S' sinγ0)/T' with V' = sin(Bu/A).
        double q = Exp(-_bConstant * v / _scaledRadius);
        double s, sp, us, tq;
        double rq = 1.0 / q;
        sp = (q - rq) / 2.0;
        s = (q + rq) / 2.0;
        double dlon = _bConstant * u / _scaledRadius;
        us = Sin(dlon);
        tq = (sp * _sinGamma0 + us * _cosGamma0) / s;
        // t' = (H/sqrt((1 + U')/(1 − U')))^(1/B) and χ = π/2 − 2·atan t'. The series maps χ to the
        // returned latitude, and longitude is λ0 − atan2(S' cosγ0 − V' sinγ0, cos(Bu/A))/B.
        double ts = Pow(_eConstant / Sqrt((1.0 + tq) / (1.0 - tq)), 1.0 / _bConstant);
        double z = PI / 2.0 - 2.0 * Atan(ts);
        return new Point2(GeorefUtil.NormalizeLongitude(_originLongitude - Atan2(sp * _cosGamma0 - us * _sinGamma0, Cos(dlon)) / _bConstant), GeorefUtil.ApplyInverseSeries(z, _latitudeSeries));
    }

    public override string ToString()
    {
        switch (_variant)
        {
            case 0: return "ObliqueMercator_A";
            case 1: return "ObliqueMercator_B";
            default: return "ObliqueMercator_B90";
        }
    }

    internal ObliqueMercator(Ellipsoid ellipsoid, IMeasurer measurer, int yxindex)
    {
        double f = ellipsoid.SemiMajorAxisValue;
        _eccentricity = ellipsoid.Eccentricity;
        double e = ellipsoid.EccentricitySquared;
        double lat0 = measurer.Measure(SlotIndex.LatitudeOfOrigin, UnitOfMeasure.Radian);
        double u0;
        double kw = measurer.Measure(SlotIndex.ScaleFactor, null);
        double alpha = measurer.Measure(SlotIndex.Azimuth, UnitOfMeasure.Radian);
        _centerLongitude = measurer.Measure(SlotIndex.LongitudeOfOrigin, UnitOfMeasure.Radian);
        double gamma = measurer.Measure(SlotIndex.RectifiedGridAngle, UnitOfMeasure.Radian);
        _falseEasting = measurer.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
        _falseNorthing = measurer.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
        double x1, y1, y2, m, ls;
        double c0 = Cos(lat0);
        // B = sqrt(1 + e² cos⁴φc/(1 − e²)) and A = a·k0·B·sqrt(1 − e²)/(1 − e² sin²φc).
        _bConstant = Sqrt(1.0 + e * Pow(c0, 4.0) / (1.0 - e));
        double su0 = _eccentricity * Sin(lat0);
        double bs = _bConstant * Sqrt(1.0 - e);
        double w = 1.0 - Pow(su0, 2.0);
        _scaledRadius = f * kw * bs / w;
        y1 = Tan(PI / 4.0 - lat0 / 2.0) / Pow((1.0 - su0) / (1.0 + su0), _eccentricity / 2.0);
        // D = B·sqrt(1 − e²)/(cosφc·sqrt(1 − e² sin²φc)). Max clamps D² − 1 at 0, so a D just
        // below 1 from rounding does not make Sqrt return NaN.
        y2 = bs / (c0 * Sqrt(w));
        double h = Sqrt(Max(0.0, y2 * y2 - 1.0));
        // F = D + sqrt(D² − 1) with the sign of φc. Then H = F·t0^B, G = (F − 1/F)/2 and γ0 =
        // asin(sin αc / D).
        x1 = y2 + h * Sign(lat0);
        _eConstant = x1 * Pow(y1, _bConstant);
        ls = (x1 - 1.0 / x1) / 2.0;
        m = Asin(Sin(alpha) / y2);
        // λ0 = λc − asin(G·tanγ0)/B, with the asin argument clamped to [−1, 1].
        _originLongitude = _centerLongitude - Asin(Max(-1.0, Min(1.0, ls * Tan(m)))) / _bConstant;
        // yxindex 0 selects variant A with no offset. Any other value becomes variant 2 when the
        // azimuth is close to π/2, with uc = A(λc − λ0). Otherwise it becomes variant 1, with uc =
        // (A/B)·atan2(sqrt(D² − 1), cos αc)·sign φc.
        if (yxindex == 0) u0 = 0.0;
        else if (MathUtil.AreClose(PI / 2.0, alpha))
        {
            yxindex = 2;
            u0 = _scaledRadius * (_centerLongitude - _originLongitude);
        }
        else
        {
            yxindex = 1;
            u0 = _scaledRadius / _bConstant * Atan2(h, Cos(alpha)) * Sign(lat0);
        }

        _variant = yxindex;
        _cosGridAngle = Cos(gamma);
        _sinGridAngle = Sin(gamma);
        _cosGamma0 = Cos(m);
        _sinGamma0 = Sin(m);
        // uc carries the sign of φc, so at φc = 0 the offset is 0 in every variant.
        _centerOffset = Abs(u0) * Sign(lat0);
        _latitudeSeries = GeorefUtil.MeridianSeriesInverse(e);
    }
}
