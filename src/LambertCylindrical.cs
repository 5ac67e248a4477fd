/*
 * Lambert cylindrical equal-area projection on an ellipsoid. The constructor derives the scale k0
 * from the standard parallel and the polar value qp of the authalic quantity q. Interpolate maps
 * (latitude, longitude) in radians to (FE + a·k0·Δλ, FN + a·q/(2k0)). Extrapolate inverts this to
 * (longitude, latitude) through the angle whose sine is q/qp, followed by the series built in the
 * constructor.
 */
using static System.Math;

internal sealed class LambertCylindrical : ProjectionMethodBase
{
    private readonly double _semiMajorAxis;
    private readonly DoubleVector4 _latitudeSeries;
    private readonly double _eccentricity;
    private readonly double _eccentricitySquared;
    private readonly double _falseEasting;
    private readonly double _falseNorthing;
    private readonly double _scale;
    private readonly double _centralMeridian;
    private readonly double _polarQ;
    private readonly double _halfInverseEccentricity;

    public override Point2 Interpolate(double latitude, double longitude)
    {
        double x;
        double s = Sin(latitude);
        // q = (1 − e²)·(sinφ/(1 − e²sin²φ) − ln((1 − e sinφ)/(1 + e sinφ))/(2e)). With e = 0 the
        // second term becomes sinφ, giving q = 2 sinφ.
        x = (1.0 - _eccentricitySquared) * (s / (1.0 - _eccentricitySquared * s * s) + (_eccentricity == 0.0 ? s : -_halfInverseEccentricity * Log((1.0 - _eccentricity * s) / (1.0 + _eccentricity * s))));
        return new Point2(_falseEasting + _scale * GeorefUtil.NormalizeLongitude(longitude - _centralMeridian) * _semiMajorAxis, _falseNorthing + x / (2.0 * _scale) * _semiMajorAxis);
    }

    public override Point2 Extrapolate(double easting, double northing)
    {
        // The argument 2k0(N − FN)/(qp·a) equals q/qp; outside [−1, 1], Asin returns NaN.
        double z = Asin(2.0 * (northing - _falseNorthing) * _scale / _polarQ / _semiMajorAxis);
        // ApplySeries with the coefficients built in the constructor turns z into the returned
        // latitude.
        return new Point2(GeorefUtil.NormalizeLongitude(_centralMeridian + (easting - _falseEasting) / _semiMajorAxis / _scale), GeorefUtil.ApplySeries(z, _latitudeSeries));
    }

    public override string ToString() => "LambertCylindrical";

    internal LambertCylindrical(Ellipsoid ellipsoid, IMeasurer measurer)
    {
        _semiMajorAxis = ellipsoid.SemiMajorAxisValue;
        _eccentricity = ellipsoid.Eccentricity;
        double stdpar = measurer.Measure(SlotIndex.StandardParallel1, UnitOfMeasure.Radian);
        _centralMeridian = measurer.Measure(SlotIndex.LongitudeOfOrigin, UnitOfMeasure.Radian);
        _falseEasting = measurer.Measure(SlotIndex.FalseEasting, ellipsoid.UnitValue);
        _falseNorthing = measurer.Measure(SlotIndex.FalseNorthing, ellipsoid.UnitValue);
        _eccentricitySquared = ellipsoid.EccentricitySquared;
        // On a sphere (e = 0) the log term is replaced by its limit so the division by e does not run.
        _halfInverseEccentricity = _eccentricity == 0.0 ? 0.0 : 1.0 / (2.0 * _eccentricity);
        // k0 = cosφs/sqrt(1 − e² sin²φs); at φs = 0 it is 1.
        _scale = Cos(stdpar) / Sqrt(1.0 - _eccentricitySquared * Pow(Sin(stdpar), 2.0));
        // q at the pole; with e = 0 it is 2.
        _polarQ = (1.0 - _eccentricitySquared) * (1.0 / (1.0 - _eccentricitySquared) + (_eccentricity == 0.0 ? 1.0 : -_halfInverseEccentricity * Log((1.0 - _eccentricity) / (1.0 + _eccentricity))));
        _latitudeSeries = GeorefUtil.MeridianSeriesForward(_eccentricitySquared);
    }
}
