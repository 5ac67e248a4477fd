using System;

/// <summary>
/// 4D aircraft navigation point with orientation made up by heading, pitch and roll angles.
/// </summary>
[TestHook]
[Flag]
[Inline]
internal struct AircraftState : IEquatable < AircraftState > {
    /// <summary>
    /// Altitude in metres.
    /// </summary>
    public readonly double altitude;

    /// <summary>
    /// Latitude in degrees.
    /// </summary>
    public readonly double latitude;

    /// <summary>
    /// Longitude in degrees.
    /// </summary>
    public readonly double longitude;

    /// <summary>
    /// Aircraft orientation (pitch) angle in degrees.
    /// </summary>
    public readonly double pitch;

    /// <summary>
    /// Aircraft orientation (roll) angle in degrees.
    /// </summary>
    public readonly double roll;

    /// <summary>
    /// Time instant.
    /// </summary>
    public readonly double time;

    /// <summary>
    /// Aircraft orientation (heading) angle in degrees.
    /// </summary>
    public readonly double heading;

    [HotPath]
    [Factory]
    public static AircraftState Create(double time, GeoPosition waypoint, Vector3 angles, GeocentricTransform transform) {
        // Only the height comes from the transformed position; latitude and longitude stay the
        // waypoint's.
        GeoPosition transformed = waypoint.Transform(transform, Corner.None);
        // The angles are taken as X heading, Y pitch and Z roll, matching GetOffsetAtIndex.
        return new AircraftState(time, waypoint.Coordinates.Latitude, waypoint.Coordinates.Longitude, transformed.Height,
            angles.X, angles.Y, angles.Z);
    }

    public AircraftState(double time, double latitude, double longitude, double altitude = 0, double heading = 0, double pitch = 0,
		double roll = 0) {
        this.time = time;
        this.latitude = latitude;
        this.longitude = longitude;
        this.altitude = altitude;
        this.heading = heading;
        this.pitch = pitch;
        this.roll = roll;
    }

    public bool Equals(AircraftState other) {
        // Tolerant comparison, so equal states may not share exact bits.
        return MathUtil.AreClose(time, other.time) && MathUtil.AreClose(latitude, other.latitude) && MathUtil.AreClose(longitude, other.longitude)
			&& MathUtil.AreClose(heading, other.heading) && MathUtil.AreClose(altitude, other.altitude)
			&& MathUtil.AreClose(pitch, other.pitch) && MathUtil.AreClose(roll, other.roll);
    }

    public override string ToString() =>
		TextBuilder.CreateTokenizer("# : # : HGT # m : HDG #° / PIT #° / ROL #°").Arg1(CharCategories.FormatTime(time, 1))
			.Arg2(new LatLon(latitude, longitude).Format(OpenFlags.ReadWrite)).Arg3(altitude, NumberStyle.OneDecimal | NumberStyle.ZeroPadded)
			.Arg4(heading, NumberStyle.OneDecimal).Arg5(pitch, NumberStyle.OneDecimal)
			.Arg6(roll, NumberStyle.OneDecimal);
}
