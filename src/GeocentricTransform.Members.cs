using System;

internal sealed partial class GeocentricTransform
{
    /// <summary>
    /// Geodetic latitude, longitude (radians, relative to the prime meridian) and height to
    /// geocentric (earth-centred, earth-fixed) coordinates, through the transform matrix if any.
    /// </summary>
    [HotPath]
    public Vector3 ToGeocentric(double latitude, double longitude, double height)
    {
        double sinLat = Math.Sin(latitude);
        double cosLat = Math.Cos(latitude);
        double lon = longitude + meridianLongitude;
        // N is the prime-vertical radius of curvature at this latitude.
        double n = semiMajorAxis / Math.Sqrt(1.0 - eccentricitySquared * sinLat * sinLat);
        Vector3 result = new Vector3((n + height) * cosLat * Math.Cos(lon), (n + height) * cosLat * Math.Sin(lon), (n * oneMinusEccentricitySquared + height) * sinLat);
        return hasTransform ? transform.TransformPoint(result) : result;
    }

    [HotPath]
    public Vector3 ToGeocentric(double latitude, double longitude)
    {
        return ToGeocentric(latitude, longitude, 0.0);
    }

    /// <summary>A geodetic position; its height is lifted to the ellipsoid from its vertical reference.</summary>
    [HotPath]
    public Vector3 ToGeocentric(GeoPosition position)
    {
        return ToGeocentric(position.Coordinates, position.Height, position.Vertical);
    }

    /// <summary>
    /// Geocentric coordinates to a vector of longitude (X, radians), latitude (Y, radians) and
    /// height above the ellipsoid (Z).
    /// </summary>
    [HotPath]
    public Vector3 ToGeodeticVector(double x, double y, double z)
    {
        if (hasTransform)
        {
            Vector3 local = derivedTransform.TransformPoint(new Vector3(x, y, z));
            x = local.X;
            y = local.Y;
            z = local.Z;
        }
        double p = Math.Sqrt(x * x + y * y);
        double lon = Math.Atan2(y, x) - meridianLongitude;
        // Keeps the longitude in (-π, π] after removing the prime meridian.
        if (lon > Math.PI)
            lon -= 2.0 * Math.PI;
        else if (lon <= -Math.PI)
            lon += 2.0 * Math.PI;
        // Bowring's parametric start, then fixed-point refinement of the latitude.
        double theta = Math.Atan2(z * semiMajorAxis, p * semiMinorAxis);
        double sinT = Math.Sin(theta);
        double cosT = Math.Cos(theta);
        double lat = Math.Atan2(z + secondEccentricitySquared * semiMinorAxis * sinT * sinT * sinT, p - eccentricitySquared * semiMajorAxis * cosT * cosT * cosT);
        double height = 0.0;
        for (int i = 0; i < 4; i++)
        {
            double sinLat = Math.Sin(lat);
            double n = semiMajorAxis / Math.Sqrt(1.0 - eccentricitySquared * sinLat * sinLat);
            double cosLat = Math.Cos(lat);
            // Near the poles cos(lat) vanishes, so the height is taken from z there.
            height = Math.Abs(cosLat) > 1e-3 ? p / cosLat - n : z / sinLat - n * oneMinusEccentricitySquared;
            lat = Math.Atan2(z, p * (1.0 - eccentricitySquared * n / (n + height)));
        }
        return new Vector3(lon, lat, height);
    }

    /// <summary>Geocentric coordinates to longitude, latitude (radians) and ellipsoid height.</summary>
    [HotPath]
    public Vector3 GeocentricToGeodetic(double x, double y, double z)
    {
        return ToGeodeticVector(x, y, z);
    }

    /// <summary>The position with its height moved from its own vertical reference to the given one.</summary>
    public GeoPosition Transform(GeoPosition position, Corner corner)
    {
        if (position.Vertical == corner)
            return position;
        double lat = position.Coordinates.LatitudeRadians;
        double lon = position.Coordinates.LongitudeRadians;
        double height = position.Height + GetVerticalShift(lat, lon, position.Vertical) - GetVerticalShift(lat, lon, corner);
        return new GeoPosition(position.Coordinates, height, corner);
    }

    /// <summary>A transform on the same ellipsoid whose geocentric output is further transformed by the matrix.</summary>
    public GeocentricTransform Transform(Matrix42 matrix)
    {
        return new GeocentricTransform(semiMajorAxis, semiMinorAxis, meridianLongitude, unit, matrix.Multiply(transform)).CopyFrom(this);
    }

    /// <summary>The position with its height given relative to the requested vertical reference.</summary>
    public GeoPosition ToGeodetic(GeoPosition position, Corner corner)
    {
        return Transform(position, corner);
    }

    /// <summary>
    /// The unit ellipsoid normal (the up direction) at the geodetic latitude and longitude (radians),
    /// in geocentric coordinates, through the transform matrix if any.
    /// </summary>
    [HotPath]
    public Vector3 GetVerticalShift(double latitude, double longitude)
    {
        double cosLat = Math.Cos(latitude);
        double lon = longitude + meridianLongitude;
        Vector3 normal = new Vector3(cosLat * Math.Cos(lon), cosLat * Math.Sin(lon), Math.Sin(latitude));
        return hasTransform ? secondDerivedTransform.Transform(normal, 0.0).Normalize() : normal;
    }
}
