using System;

/// <summary>
/// How a pose layer is turned: heading, pitch and roll in degrees.
/// </summary>
internal sealed class OrientationState
{
    public double Heading { get; set; }

    public double Pitch { get; set; }

    public double Roll { get; set; }

    /// <summary>The angles in radians as FromEuler takes them: X pitch, Y heading, Z roll.</summary>
    public Vector3 ToRadians()
    {
        const double DegToRad = Math.PI / 180.0;
        return new Vector3(Pitch * DegToRad, Heading * DegToRad, Roll * DegToRad);
    }
}
