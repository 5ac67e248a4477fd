/// <summary>
/// Projects geodetic latitude and longitude in radians onto an ellipsoidal polar stereographic
/// plane centred on one pole, and back. The constructor reads the origin, central meridian and
/// false offsets through IMeasurer, picks the hemisphere from the sign of the origin latitude and
/// fixes a scale factor. Interpolate and Extrapolate share the ellipsoid constants, the
/// eccentricity factor and that scale, so the forward rho = 2·a·k·t/factor is undone by t =
/// rho·factor/(2·a·k) in reverse. The inverse gets latitude from an auxiliary angle through a
/// series built once from e².
/// </summary>
internal sealed class PolarStereographic : ProjectionMethodBase {
    private readonly double semiMajorAxis;
    private readonly DoubleVector4 inverseSeries;
    private readonly double eccentricity;
    /// <summary>
    /// Holds √((1+e)^(1+e)·(1−e)^(1−e)), which is 1 when e is 0; Interpolate divides by it and
    /// Extrapolate multiplies by it, so the two stay inverse to each other.
    /// </summary>
    private readonly double eccentricityFactor;
    private readonly double falseEasting;
    private readonly double falseNorthing;
    private readonly double scaleFactor;
    private readonly double centralMeridian;
    /// <summary>
    /// True only for a positive latitude of origin, so an origin of exactly 0 projects about the
    /// south pole.
    /// </summary>
    private readonly bool isNorth;

    public override bool
    IsInRange(double latitude, double longitude)
    {
        // Delegates to IsOutOfLatitude with the chosen pole (±π/2) as centre and π/2 as extent;
        // longitude is not consulted.
        return ProjectionMethodBase.IsOutOfLatitude(latitude,
          this.isNorth ? 1.5707963267948966 : -1.5707963267948966,
          1.5707963267948966);
    }

    public override Point2
    Interpolate(double latitude, double longitude)
    {
        double deltaLongitude = longitude - centralMeridian;
        double x = MathUtil.Sin(deltaLongitude);
        double y = MathUtil.Cos(deltaLongitude);
        double sinLatitude = MathUtil.Sin(latitude);
        double t;
        // North and south use mirrored isometric terms t, and each goes to 0 at its own pole, so
        // that pole lands exactly on (falseEasting, falseNorthing).
        if (this.isNorth) {
            // Flipping y points the central meridian toward negative northing from the north pole:
            // with deltaLongitude 0 the point is (FE, FN − rho), and with deltaLongitude π/2 it is
            // (FE + rho, FN).
            y = -y;
            t = MathUtil.Tan(0.7853981633974483
                - latitude / 2d)
                * MathUtil.Pow((1d + eccentricity * sinLatitude) / (1d
                  - eccentricity * sinLatitude), eccentricity / 2d);
        } else {
            t = MathUtil.Tan(0.7853981633974483
                + latitude / 2d)
                * MathUtil.Pow((1d - eccentricity * sinLatitude) / (1d
                  + eccentricity * sinLatitude), eccentricity / 2d);
        }

        // rho is the plane distance from the pole, scaled by the constructor's scale factor.
        double rho = 2d * semiMajorAxis * scaleFactor * t / eccentricityFactor;
        x *= rho;
        y *= rho;
        return new Point2(falseEasting + x, falseNorthing + y);
    }

    public override Point2
    Extrapolate(double x, double y)
    {
        // The distance from the false origin is rho; multiplying by the eccentricity factor and
        // dividing by 2·a·k undoes Interpolate's scaling and gives back t.
        double t = MathUtil.Sqrt(MathUtil.Square(x - falseEasting)
           + MathUtil.Square(y - falseNorthing))
            * MathUtil.Sqrt(MathUtil.Pow(1d + eccentricity, 1d + eccentricity)
              * MathUtil.Pow(1d - eccentricity, 1d - eccentricity))
            / (2d * semiMajorAxis * scaleFactor);
        // 2·atan(t) − π/2 is −π/2 for t = 0; the north case negates it so t = 0 yields chi = π/2,
        // the north pole.
        double chi = 2d * MathUtil.Atan(t) - 1.5707963267948966;
        if (this.isNorth) {
            chi = -chi;
        }

        double longitude;
        // The pole and the half-axis toward the central meridian (below the origin in the north,
        // above it in the south) get the central meridian directly. Elsewhere atan2, with the y
        // difference oriented per hemisphere, measures the angle from that meridian.
        if (x == falseEasting && (this.isNorth ? y <= falseNorthing : y >= falseNorthing)) {
            longitude = centralMeridian;
        } else if (this.isNorth) {
            longitude = centralMeridian + MathUtil.Atan2(x - falseEasting, falseNorthing - y);
        } else {
            longitude = centralMeridian + MathUtil.Atan2(x - falseEasting, y - falseNorthing);
        }

        // inverseSeries turns the auxiliary angle chi into the returned latitude.
        double latitude = GeorefUtil.ApplyInverseSeries(chi, inverseSeries);
        return new Point2(GeorefUtil.NormalizeLongitude(longitude), latitude);
    }

    public override string
    ToString()
    {
        // The label carries N or S according to isNorth.
        return TextBuilder.CreateParser("PolarStereographic_#")
          .Format(this.isNorth ? "N" : "S", (TextEscaper)null);
    }

    internal
    PolarStereographic(Ellipsoid ellipsoid, IMeasurer parameters)
    {
        this.semiMajorAxis = ellipsoid.SemiMajorAxisValue;
        this.eccentricity = ellipsoid.Eccentricity;
        double latitudeOfOrigin;
        double eccentricitySquared = ellipsoid.EccentricitySquared;
        // Angles are measured in radians and false offsets in the ellipsoid's unit.
        latitudeOfOrigin = parameters.Measure(SlotIndex.LatitudeOfOrigin, UnitOfMeasure.Radian);
        centralMeridian = parameters.Measure(SlotIndex.CentralMeridian,
          UnitOfMeasure.Radian);
        falseEasting = parameters.Measure(SlotIndex.FalseEasting,
          ellipsoid.UnitValue);
        falseNorthing = parameters.Measure(SlotIndex.FalseNorthing,
          ellipsoid.UnitValue);
        isNorth = latitudeOfOrigin > 0d;
        double scale;
        // A supplied scale factor is used only when the origin lies within 1e-5 rad of a pole. A
        // near-pole origin without one gets 1, and any other origin is treated as the latitude of
        // true scale.
        if (parameters.Supports(SlotIndex.ScaleFactor)
          && MathUtil.Abs(MathUtil.Abs(latitudeOfOrigin)
            - 1.5707963267948966) < 1e-05)
        {
            scale = parameters.Measure(SlotIndex.ScaleFactor,
              null);
        } else if (this.isNorth && latitudeOfOrigin > 1.5707863267948965
          || !this.isNorth && latitudeOfOrigin < -1.5707863267948965) {
            scale = 1d;
        } else {
            double t;
            if (this.isNorth) {
                // This t matches the t Interpolate computes at the same latitude; the south branch
                // writes the eccentricity ratio as a division by its inverse power.
                t = MathUtil.Tan(0.7853981633974483
                  - latitudeOfOrigin / 2d)
                  * MathUtil.Pow((1d + eccentricity
                    * MathUtil.Sin(latitudeOfOrigin)) / (1d
                      - eccentricity * MathUtil.Sin(latitudeOfOrigin)), eccentricity / 2d);
            } else {
                t = MathUtil.Tan(0.7853981633974483 + latitudeOfOrigin / 2d)
                  / MathUtil.Pow((1d + eccentricity
                    * MathUtil.Sin(latitudeOfOrigin)) / (1d
                      - eccentricity * MathUtil.Sin(latitudeOfOrigin)), eccentricity / 2d);
            }

            // k = m·factor/(2·t) with m = cos φ/√(1−e² sin² φ), so at the origin latitude
            // Interpolate's rho = 2·a·k·t/factor reduces to a·m, the radius of that parallel.
            scale = MathUtil.Cos(latitudeOfOrigin)
                / MathUtil.Sqrt(1d - eccentricitySquared * MathUtil.Square(MathUtil.Sin(latitudeOfOrigin)))
                * MathUtil.Sqrt(MathUtil.Pow(1d + eccentricity, 1d + eccentricity)
                  * MathUtil.Pow(1d - eccentricity, 1d - eccentricity))
                / (2d * t);
        }

        this.eccentricityFactor = MathUtil.Sqrt(MathUtil.Pow(1d + eccentricity, 1d + eccentricity)
          * MathUtil.Pow(1d - eccentricity, 1d - eccentricity));
        this.inverseSeries = GeorefUtil.MeridianSeriesInverse(eccentricitySquared);
        this.scaleFactor = scale;
    }
}
