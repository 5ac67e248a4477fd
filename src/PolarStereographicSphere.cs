/// <summary>
/// Spherical form of the polar stereographic projection. It runs the same constructor, forward and
/// inverse steps with eccentricity dropped, so t is a plain tangent, the eccentricity factor is 1
/// and the recovered angle is the latitude itself. The radius is the ellipsoid's semi-major axis,
/// and the scale factor fixed in the constructor is shared by both directions.
/// </summary>
internal sealed class PolarStereographicSphere : ProjectionMethodBase {
    private readonly double radius;
    private readonly double falseEasting;
    private readonly double falseNorthing;
    private readonly double scaleFactor;
    private readonly double centralMeridian;
    private readonly bool isNorth;

    public override bool
      IsInRange(double latitude, double longitude)
    {
        return ProjectionMethodBase.IsOutOfLatitude(latitude,
          this.isNorth ? 1.5707963267948966
            : -1.5707963267948966,
          1.5707963267948966);
    }

    public override Point2
    Interpolate(double latitude, double longitude)
    {
        double deltaLongitude = longitude - centralMeridian;
        double x = MathUtil.Sin(deltaLongitude);
        double y = MathUtil.Cos(deltaLongitude);
        double t;
        if (this.isNorth) {
            y = -y;
            // At the north pole tan(0) = 0 makes rho 0; at the equator tan(π/4) = 1 gives rho =
            // 2·R·k.
            t = MathUtil.Tan(0.7853981633974483 - latitude / 2d);
        } else {
            t = MathUtil.Tan(0.7853981633974483 + latitude / 2d);
        }

        // The division by 1 stands where the ellipsoidal form divides by its eccentricity factor.
        double rho = 2d * radius * scaleFactor * t / 1d;
        x *= rho;
        y *= rho;
        return new Point2(falseEasting + x, falseNorthing + y);
    }

    public override Point2
      Extrapolate(double x, double y)
    {
        // Inverts rho = 2·R·k·t. For example, a point 2·R·k from the false origin gives t = 1, and
        // 2·atan(1) − π/2 gives latitude 0.
        double t = MathUtil.Sqrt(MathUtil.Square(x
          - falseEasting) + MathUtil.Square(y
              - falseNorthing)) / (2d * radius * scaleFactor);
        double latitude = 2d * MathUtil.Atan(t) - 1.5707963267948966;
        if (this.isNorth) {
            latitude = -latitude;
        }

        double longitude;
        // Same meridian rule as the ellipsoidal form: the pole and the half-axis toward the
        // central meridian take it directly, and other points take an atan2 offset from it.
        if (x == falseEasting && (this.isNorth ? y <= falseNorthing : y >= falseNorthing)) {
            longitude = centralMeridian;
        } else if (this.isNorth) {
            longitude = centralMeridian + MathUtil.Atan2(x - falseEasting, falseNorthing - y);
        } else {
            longitude = centralMeridian + MathUtil.Atan2(x - falseEasting, y - falseNorthing);
        }

        return new Point2(GeorefUtil.NormalizeLongitude(longitude), latitude);
    }

    public override string
     ToString()
    {
        return TextBuilder.CreateParser("PolarStereographic_#_Sphere")
          .Format(isNorth ? "N" : "S", (TextEscaper)null);
    }

    internal
    PolarStereographicSphere(Ellipsoid ellipsoid, IMeasurer parameters)
    {
        this.radius = ellipsoid.SemiMajorAxisValue;
        double latitudeOfOrigin = parameters.Measure(SlotIndex.LatitudeOfOrigin,
          UnitOfMeasure.Radian);
        centralMeridian = parameters.Measure(SlotIndex.CentralMeridian,
          UnitOfMeasure.Radian);
        falseEasting = parameters.Measure(SlotIndex.FalseEasting,
          ellipsoid.UnitValue);
        falseNorthing = parameters.Measure(SlotIndex.FalseNorthing,
          ellipsoid.UnitValue);
        // A latitude of origin of zero counts as south.
        isNorth = latitudeOfOrigin > 0d;
        double scale;
        // A scale factor is read only for origins within 1e-5 rad of a pole; other near-pole
        // origins default to 1.
        if (parameters.Supports(SlotIndex.ScaleFactor)
          && MathUtil.Abs(MathUtil.Abs(latitudeOfOrigin)
            - 1.5707963267948966) < 1e-05)
        {
            scale = parameters.Measure(SlotIndex.ScaleFactor,
              null);
        } else if (isNorth && latitudeOfOrigin > 1.5707863267948965
          || !isNorth && latitudeOfOrigin < -1.5707863267948965) {
            scale = 1d;
        } else {
            double t;
            if (this.isNorth) {
                t = MathUtil.Tan(0.7853981633974483
                  - latitudeOfOrigin / 2d);
            } else {
                t = MathUtil.Tan(0.7853981633974483 + latitudeOfOrigin / 2d);
            }

            // The latitude of origin acts as the true-scale parallel. For 60° north, t = tan 15° ≈
            // 0.26795 and k = 0.5/(2·0.26795) ≈ 0.933, so rho at 60° is 2·R·0.933·0.26795 ≈ 0.5·R
            // = R·cos 60°.
            scale = MathUtil.Cos(latitudeOfOrigin) / (2d * t);
        }

        this.scaleFactor = scale;
    }
}
