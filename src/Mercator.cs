/*
 * Mercator projection on an ellipsoid in two variants, built around one scaled radius R. R is
 * passed in, derived from a standard parallel (variant B), or taken as a·k0 (variant A).
 * Interpolate gives easting FE + R·Δλ and northing FN + R·ln of the isometric term. Extrapolate
 * gets the conformal latitude from the northing and corrects it with the inverse series, returning
 * (longitude, latitude).
 */
using static System.Math;

internal sealed class Mercator : ProjectionMethodBase
{
    private readonly double _scaledRadius;
    private readonly DoubleVector4 _latitudeSeries;
    private readonly double _eccentricity;
    private readonly double _falseEasting;
    private readonly double _falseNorthing;
    private readonly double _centralMeridian;
    private readonly bool _isVariantA;

    /// <summary>
    /// Only latitude is checked, around the equator; longitude is not limited.
    /// </summary>
    public override bool IsInRange(double latitude, double longitude) => IsOutOfLatitude(latitude, 0.0, 1.4844222297453324);

    public override Point2 Interpolate(double latitude, double longitude)
    {
        double x;
        double s = Sin(latitude);
        double x0 = _falseEasting + _scaledRadius * GeorefUtil.NormalizeLongitude(longitude - _centralMeridian);
        // Computes ln(tan(π/4 + φ/2)·((1 − e sinφ)/(1 + e sinφ))^(e/2)), which grows without bound
        // toward the poles.
        x = _falseNorthing + _scaledRadius * Log(Tan(PI / 4.0 + latitude / 2.0) *
                                                 Pow((1.0 - _eccentricity * s) / (1.0 + _eccentricity * s), _eccentricity / 2.0));
        return new Point2(x0, x);
    }

    public override Point2 Extrapolate(double easting, double northing)
    {
        double x0 = GeorefUtil.NormalizeLongitude((easting - _falseEasting) / _scaledRadius + _centralMeridian);
        // π/2 − 2·atan(exp((FN − N)/R)) is the conformal latitude; the series built from e² maps
        // it to the returned latitude.
        double x = GeorefUtil.ApplyInverseSeries(PI / 2.0 - 2.0 * Atan(Exp((_falseNorthing - northing) / _scaledRadius)), _latitudeSeries);
        return new Point2(x0, x);
    }

    public override string ToString() =>
        TextBuilder.CreateParser("Mercator_#").Substitute(_isVariantA ? "A" : "B", default(TextEscaper));

    internal Mercator(Ellipsoid ellipsoid, IMeasurer measurer, double scaledRadius = 0.0)
    {
        _eccentricity = ellipsoid.Eccentricity;

        _falseEasting = measurer.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
        _falseNorthing = measurer.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
        _centralMeridian = measurer.Measure(SlotIndex.LongitudeOfOrigin, UnitOfMeasure.Radian);
        double y;
        // A nonzero scaledRadius argument overrides both parameter sets and leaves _isVariantA
        // false, so ToString reports variant B.
        if (scaledRadius != 0.0)
            y = scaledRadius;
        else if (measurer.Supports(SlotIndex.StandardParallel1))
        {
            double std_par1 = measurer.Measure(SlotIndex.StandardParallel1, UnitOfMeasure.Radian);
            // Variant B: R = a·cosφ1/sqrt(1 − e² sin²φ1); for φ1 = 0 this is a.
            y = ellipsoid.SemiMajorAxisValue * Cos(std_par1) / Sqrt(1.0 - Pow(_eccentricity * Sin(std_par1), 2.0));
        }
        else
        {
            double ts = ellipsoid.SemiMajorAxisValue;
            double k0 = measurer.Measure(SlotIndex.ScaleFactor, null);
            y = ts * k0;
            _isVariantA = true;
        }

        _latitudeSeries = GeorefUtil.MeridianSeriesInverse(ellipsoid.EccentricitySquared);
        _scaledRadius = y;
    }
}
