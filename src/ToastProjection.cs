/// <summary>
/// Maps latitude and longitude in radians onto a square in degree units from −90 to 90 on each
/// axis, split into four quadrant triangles. The north pole goes to the centre (0, 0) and the south
/// pole to the corners. Interpolate applies a rotation in degrees, picks the longitude quadrant and
/// builds the point from a quadrant origin plus unit direction vectors. Extrapolate undoes this
/// using the signs of x and y and returns radians as (longitude, latitude).
/// </summary>
internal sealed class ToastProjection : ProjectionMethodBase {
    private readonly double rotation;

    public override Point2
    Interpolate(double latitude, double longitude)
    {
        // The input is in radians; all quadrant arithmetic below works in degrees.
        latitude *= 57.29577951308232;
        // The rotation is subtracted in degrees. The 5e-12 nudge is removed again after the
        // branches, so it only affects which quadrant a value lying on a boundary falls into.
        longitude = LatLon.NormalizeBearing(longitude * 57.29577951308232 - this.rotation + 5e-12, false);
        double originX, originY, latitudeX, latitudeY, longitudeX, longitudeY;
        if (longitude < 90d) {
            originX = 90d;
            originY = 0d;
            longitudeX = -1d;
            longitudeY = 1d;
            if (latitude < 0d) {
                latitudeX = 0d;
                latitudeY = -1d;
            } else {
                latitudeX = -1d;
                latitudeY = 0d;
            }
        } else if (longitude < 180d) {
            longitude -= 90d;
            originX = 0d;
            originY = 90d;
            longitudeX = -1d;
            longitudeY = -1d;
            if (latitude < 0d) {
                latitudeX = 1d;
                latitudeY = 0d;
            } else {
                latitudeX = 0d;
                latitudeY = -1d;
            }
        } else if (longitude < 270d) {
            longitude -= 180d;
            originX = -90d;
            originY = 0d;
            longitudeX = 1d;
            longitudeY = -1d;
            if (latitude < 0d) {
                latitudeX = 0d;
                latitudeY = 1d;
            } else {
                latitudeX = 1d;
                latitudeY = 0d;
            }
        } else {
            longitude -= 270d;
            originX = 0d;
            originY = -90d;
            longitudeX = 1d;
            longitudeY = 1d;
            if (latitude < 0d) {
                latitudeX = -1d;
                latitudeY = 0d;
            } else {
                latitudeX = 0d;
                latitudeY = 1d;
            }
        }

        longitude -= 5e-12;
        // The in-quadrant longitude shrinks with distance from the equator and reaches 0 at either
        // pole, which turns each quadrant into a triangle.
        longitude *= (90d - MathUtil.Abs(latitude)) / 90d;
        // With rotation 0, longitude 45° and latitude 0, origin (90, 0) gives x = 90 − 45 = 45 and
        // y = 45. Latitude 90 gives (0, 0) in every quadrant, and latitude −90 in the first
        // quadrant gives the corner (90, 90).
        return new Point2(originX + latitudeX * latitude + longitudeX * longitude,
          originY + latitudeY * latitude + longitudeY * longitude);
    }

    public override Point2
      Extrapolate(double x, double y)
    {
        double latitude, longitude, offset;
        // The signs of x and y pick the quadrant. Each branch recovers latitude as 90 − |x| − |y|
        // and the longitude offset still scaled by the quadrant shrink.
        if (x >= 0d) {
            if (y >= 0d) {
                latitude = 90d - x - y;
                longitude = 0.5 * (90d + y - x
                  - MathUtil.Abs(latitude));
                offset = 0d;
            } else {
                latitude = 90d - x + y;
                longitude = 0.5 * (90d + y + x
                  - MathUtil.Abs(latitude));
                offset = -90d;
            }
        } else if (y >= 0d) {
            latitude = 90d + x - y;
            longitude = 0.5 * (90d - y - x
               - MathUtil.Abs(latitude));
            offset = 90d;
        } else {
            latitude = 90d + x + y;
            longitude = 0.5 * (90d - y + x
              - MathUtil.Abs(latitude));
            offset = -180d;
        }

        // A ratio of ±1 marks a pole, where the shrink divisor would be 0: the south pole gets the
        // quadrant's middle longitude, offset + 45, and the north pole gets 0. Otherwise the
        // offset is unscaled and shifted by the quadrant start, so (45, 45) returns longitude 45.
        double ratio = latitude / 90d;
        if (ratio <= -1d) {
            longitude = offset + 45d;
        } else if (ratio >= 1d) {
            longitude = 0d;
        } else {
            longitude = longitude / (1d - MathUtil.Abs(ratio)) + offset;
        }

        // The rotation is added back in degrees before normalizing and converting to radians.
        longitude = LatLon.NormalizeLongitude(longitude + this.rotation, false);
        return new Point2(longitude * 0.017453292519943295, latitude * 0.017453292519943295);
    }

    public override string
     ToString()
    {
        return "Toast";
    }

    internal
    ToastProjection(double rotation)
    {
        this.rotation = rotation;
    }
}
