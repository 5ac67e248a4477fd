/// <summary>
/// Sinusoidal projection on the ellipsoid. Easting is the radius of the parallel times the wrapped
/// longitude offset from the central meridian, and northing is a meridian-distance series in
/// latitude. The constructor builds that series and a second one from e². Extrapolate divides the
/// northing offset by the first series' X component, feeds the quotient through the second series
/// to get latitude, then solves the easting for longitude.
/// </summary>
internal sealed class Sinusoidal : ProjectionMethodBase {
    private readonly double semiMajorAxis;
    private readonly DoubleVector4 meridianSeries;
    private readonly double eccentricitySquared;
    private readonly double falseEasting;
    private readonly double falseNorthing;
    private readonly double centralMeridian;
    private readonly DoubleVector4 latitudeSeries;

    public override bool
       IsInRange(double latitude, double longitude)
    {
        // Delegates to IsOutOfLatitude about 0 and IsOutOfLongitude about the central meridian,
        // both with extent π/2, and returns true if either does.
        return ProjectionMethodBase.IsOutOfLatitude(latitude, 0d, 1.5707963267948966) ||
            ProjectionMethodBase.IsOutOfLongitude(longitude, this.centralMeridian, 1.5707963267948966);
    }

    public override Point2
    Interpolate(double latitude, double longitude)
    {
        // The longitude difference is wrapped by NormalizeLongitude before being scaled by a·cos
        // φ/√(1−e² sin² φ), the radius of the parallel.
        return new Point2(falseEasting + semiMajorAxis
          * GeorefUtil.NormalizeLongitude(longitude - centralMeridian)
            * MathUtil.Cos(latitude) / MathUtil.Sqrt(1d - eccentricitySquared
              * MathUtil.Square(MathUtil.Sin(latitude))), falseNorthing + GeorefUtil.ApplySeries(latitude, meridianSeries));
    }

    public override Point2
    Extrapolate(double x, double y)
    {
        double latitude, longitude;
        // Dividing the northing offset by meridianSeries.X gives a first angle, which
        // ApplyInverseSeries with latitudeSeries turns into latitude.
        double factor = (y - falseNorthing) / meridianSeries.X;
        latitude = GeorefUtil.ApplyInverseSeries(factor, this.latitudeSeries);
        factor = semiMajorAxis * MathUtil.Cos(latitude);
        longitude = this.centralMeridian;
        // When a·cos φ is zero or negative, the easting is not divided out and the central
        // meridian is kept.
        if (factor > 0d) {
            longitude += (x - falseEasting) * MathUtil.Sqrt(1d - eccentricitySquared
              * MathUtil.Square(MathUtil.Sin(latitude))) / factor;
        }

        return new Point2(GeorefUtil.NormalizeLongitude(longitude), latitude);
    }

    public override string
    ToString()
    {
        return "Sinusoidal";
    }

    internal
    Sinusoidal(Ellipsoid ellipsoid, IMeasurer parameters)
    {
        this.semiMajorAxis = ellipsoid.SemiMajorAxisValue;
        this.eccentricitySquared = ellipsoid.EccentricitySquared;
        this.centralMeridian = parameters.Measure(SlotIndex.CentralMeridian,
          UnitOfMeasure.Radian);
        this.falseEasting = parameters.Measure(SlotIndex.FalseEasting,
          ellipsoid.UnitValue);
        this.falseNorthing = parameters.Measure(SlotIndex.FalseNorthing,
          ellipsoid.UnitValue);
        this.meridianSeries = GeorefUtil.ProjectionSeries(semiMajorAxis, this.eccentricitySquared);
        this.latitudeSeries = GeorefUtil.ConformalSeries(this.eccentricitySquared);
    }
}
