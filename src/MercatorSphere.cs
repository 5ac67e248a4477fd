/*
 * Spherical Mercator with the same variants as the ellipsoidal class: R comes from an explicit
 * argument, from a·cos of the standard parallel (variant B), or from a·k0 (variant A). Interpolate
 * and Extrapolate are closed-form inverses: N = FN + R·ln tan(π/4 + φ/2) and φ = π/2 −
 * 2·atan(exp((FN − N)/R)).
 */
using static System.Math;

internal sealed class MercatorSphere : ProjectionMethodBase
{
    private readonly double _scaledRadius;
    private readonly double _falseEasting;
    private readonly double _falseNorthing;
    private readonly double _centralMeridian;
    private readonly bool _isVariantA;

    /// <summary>
    /// Latitude is checked around the equator; longitude is unrestricted.
    /// </summary>
    public override bool IsInRange(double latitude, double longitude) => IsOutOfLatitude(latitude, 0.0, 1.4844222297453324);

    public override Point2 Interpolate(double latitude, double longitude)
    {
        double x0 = _falseEasting + _scaledRadius * GeorefUtil.NormalizeLongitude(longitude - _centralMeridian);
        // At ±π/2 the tangent term is infinite or zero, so the northing is not finite.
        double x = _falseNorthing + _scaledRadius * Log(Tan(PI / 4.0 + latitude / 2.0));
        return new Point2(x0, x);
    }

    public override Point2 Extrapolate(double easting, double northing)
    {
        double x0 = GeorefUtil.NormalizeLongitude((easting - _falseEasting) / _scaledRadius + _centralMeridian);
        double x = PI / 2.0 - 2.0 * Atan(Exp((_falseNorthing - northing) / _scaledRadius));
        return new Point2(x0, x);
    }

    public override string ToString() =>
        TextBuilder.CreateParser("Mercator_#_Sphere").Substitute(_isVariantA ? "A" : "B", default(TextEscaper));

    internal MercatorSphere(Ellipsoid ellipsoid, IMeasurer measurer, double scaledRadius = 0.0)
    {
        _falseEasting = measurer.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
        _falseNorthing = measurer.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
        _centralMeridian = measurer.Measure(SlotIndex.LongitudeOfOrigin, UnitOfMeasure.Radian);
        double y;
        // A nonzero scaledRadius takes precedence and keeps _isVariantA false, so the name reports
        // B.
        if (scaledRadius != 0.0)
            y = scaledRadius;
        else if (measurer.Supports(SlotIndex.StandardParallel1))
        {
            double std_par1 = measurer.Measure(SlotIndex.StandardParallel1, UnitOfMeasure.Radian);
            // For a standard parallel of 60°, R is a/2, which halves every grid distance.
            y = ellipsoid.SemiMajorAxisValue * Cos(std_par1);
        }
        else
        {
            double ts = ellipsoid.SemiMajorAxisValue;
            double k0 = measurer.Measure(SlotIndex.ScaleFactor, null);
            y = ts * k0;
            _isVariantA = true;
        }

        _scaledRadius = y;
    }
}
