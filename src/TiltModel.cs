using System;

/// <summary>
/// Tilts a pose to the ground under it: heights are sampled a spacing ahead, behind, left and
/// right of the point along the heading, and the slopes give pitch and roll in degrees.
/// </summary>
internal sealed class TiltModel
{
    private const double DegToRad = Math.PI / 180.0;

    private double spacing;

    private int revision;

    internal TiltModel(double spacing)
    {
        this.spacing = spacing;
    }

    /// <summary>The distance of the height samples from the point, in the frame's unit.</summary>
    public double Spacing
    {
        get { return spacing; }
        set
        {
            if (value != spacing)
            {
                spacing = value;
                revision++;
            }
        }
    }

    /// <summary>The revision of the model; moves when the spacing changes.</summary>
    public int Count
    {
        get { return revision; }
    }

    /// <summary>
    /// Pitch (X) and roll (Y) in degrees of a pose at the geocentric point facing the heading
    /// (degrees). Ground-relative poses follow the surface, the others the terrain.
    /// </summary>
    public Vector3 ComputeTilt(GeocentricTransform frame, Vector3 geocentric, double heading, bool groundRelative)
    {
        LatLon location = frame.ToGeodetic(geocentric, Corner.None).Coordinates;
        double latitude = location.LatitudeRadians;
        double longitude = location.LongitudeRadians;
        Corner reference = groundRelative ? Corner.Surface : Corner.Terrain;
        double angle = heading * DegToRad;
        double step = spacing / frame.Radius;
        // A longitude step is longer by 1 / cos(latitude) than a latitude step of the same length.
        double scale = 1.0 / Math.Max(Math.Cos(latitude), 1e-9);
        double north = step * Math.Cos(angle);
        double east = step * Math.Sin(angle) * scale;
        double front = frame.GetVerticalShift(latitude + north, longitude + east, reference);
        double back = frame.GetVerticalShift(latitude - north, longitude - east, reference);
        // Right of the heading is the heading turned clockwise by 90 degrees.
        double right = frame.GetVerticalShift(latitude - step * Math.Sin(angle), longitude + step * Math.Cos(angle) * scale, reference);
        double left = frame.GetVerticalShift(latitude + step * Math.Sin(angle), longitude - step * Math.Cos(angle) * scale, reference);
        double pitch = Math.Atan2(front - back, 2.0 * spacing) / DegToRad;
        double roll = Math.Atan2(left - right, 2.0 * spacing) / DegToRad;
        return new Vector3(pitch, roll, 0.0);
    }
}
