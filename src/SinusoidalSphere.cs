/// <summary>
/// Spherical sinusoidal projection. Northing is the radius times latitude, and easting is the
/// radius times the wrapped longitude offset times cos latitude. Extrapolate reverses these in that
/// order.
/// </summary>
internal sealed class SinusoidalSphere : ProjectionMethodBase {
    private readonly double radius;
    private readonly double falseEasting;
    private readonly double falseNorthing;
    private readonly double centralMeridian;

    public override bool
    IsInRange(double latitude, double longitude)
    {
        return ProjectionMethodBase.IsOutOfLatitude(latitude, 0d,
          1.5707963267948966) || ProjectionMethodBase.IsOutOfLongitude(longitude, this.centralMeridian,
            1.5707963267948966);
    }

    public override Point2
    Interpolate(double latitude, double longitude)
    {
        // For example, R = 6,371,000, latitude 0.5 and a longitude offset of 0.2 give easting FE +
        // ≈1,118,216 and northing FN + 3,185,500.
        return new Point2(falseEasting + radius
          * GeorefUtil.NormalizeLongitude(longitude - this.centralMeridian) * MathUtil.Cos(latitude),
            this.falseNorthing + radius * latitude);
    }

    public override Point2
    Extrapolate(double x, double y)
    {
        double latitude, longitude;
        // Northing divided by the radius is the latitude directly, with no series.
        double factor = (y - this.falseNorthing) / radius;
        latitude = factor;
        factor = radius * MathUtil.Cos(latitude);
        longitude = this.centralMeridian;
        // When R·cos φ is zero or negative, the central meridian is kept instead of dividing by
        // it.
        if (factor > 0d) {
            longitude += (x - falseEasting) / factor;
        }

        return new Point2(GeorefUtil.NormalizeLongitude(longitude), latitude);
    }

    public override string
     ToString()
    {
        return "Sinusoidal_Sphere";
    }

    internal
    SinusoidalSphere(Ellipsoid ellipsoid, IMeasurer parameters)
    {
        this.radius = ellipsoid.SemiMajorAxisValue;
        this.centralMeridian = parameters.Measure(SlotIndex.CentralMeridian,
          UnitOfMeasure.Radian);
        this.falseEasting = parameters.Measure(SlotIndex.FalseEasting,
          ellipsoid.UnitValue);
        this.falseNorthing = parameters.Measure(SlotIndex.FalseNorthing,
          ellipsoid.UnitValue);
    }
}
