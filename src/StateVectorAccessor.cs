/// <summary>
/// Exposes an AircraftState as seven indexed doubles: 0 altitude, 1 latitude, 2 longitude, 3 pitch,
/// 4 roll, 5 time (the Key slot) and 6 heading. These indices differ from the AircraftState
/// constructor order of time, latitude, longitude, altitude, heading, pitch and roll. Build and
/// WithComponent translate between the two orders. GetComponent, GetAlignment and IndexOfKind must
/// keep the same numbering.
/// </summary>
[Flag, Inline]
internal struct StateVectorAccessor : IComponentLayout<AircraftState>
{
    public int ComponentCount => 7;

    public SlotKind Kind => SlotKind.Altitude;

    /// <summary>
    /// Index 1 is a latitude; longitude, pitch, roll and heading are angles; altitude, time and
    /// unknown indices are linear.
    /// </summary>
    [HotPath]
    public Alignment3 GetAlignment(int index) =>
        index switch
        {
            1 => Alignment3.Latitude,
            2 or 3 or 4 or 6 => Alignment3.Angle,
            _ => Alignment3.Linear,
        };

    /// <summary>
    /// An index outside 0..6 yields NaN.
    /// </summary>
    [HotPath]
    public double GetComponent(AircraftState point, int index) =>
        index switch
        {
            5 => point.time,
            1 => point.latitude,
            2 => point.longitude,
            0 => point.altitude,
            3 => point.pitch,
            4 => point.roll,
            6 => point.heading,
            _ => MathUtil.NaN,
        };

    /// <summary>
    /// Unlisted kinds give -1, and time is reached only through Key.
    /// </summary>
    [HotPath]
    public int IndexOfKind(SlotKind index) =>
        index switch
        {
            SlotKind.Key => 5,
            SlotKind.Latitude => 1,
            SlotKind.Longitude => 2,
            SlotKind.Altitude => 0,
            SlotKind.Pitch => 3,
            SlotKind.Roll => 4,
            SlotKind.Heading => 6,
            _ => -1,
        };

    /// <summary>
    /// Reads data[component][column], normalizing each value for its alignment, and fills the
    /// constructor in its own order; for example, heading sits at index 6 but is the fifth
    /// argument.
    /// </summary>
    [HotPath]
    public AircraftState Build(double[][] data, int column)
    {
        var index = IndexOfKind(SlotKind.Key);
        var v1 = Interpolator.Normalize(data[index][column], GetAlignment(index));
        index = IndexOfKind(SlotKind.Latitude);
        var v2 = Interpolator.Normalize(data[index][column], GetAlignment(index));
        index = IndexOfKind(SlotKind.Longitude);
        var v3 = Interpolator.Normalize(data[index][column], GetAlignment(index));
        index = IndexOfKind(SlotKind.Altitude);
        var v4 = Interpolator.Normalize(data[index][column], GetAlignment(index));
        index = IndexOfKind(SlotKind.Heading);
        var v5 = Interpolator.Normalize(data[index][column], GetAlignment(index));
        index = IndexOfKind(SlotKind.Pitch);
        var v6 = Interpolator.Normalize(data[index][column], GetAlignment(index));
        index = IndexOfKind(SlotKind.Roll);
        var v7 = Interpolator.Normalize(data[index][column], GetAlignment(index));

        return new AircraftState(v1, v2, v3, v4, v5, v6, v7);
    }

    /// <summary>
    /// Index 3 replaces pitch, which is the sixth constructor argument; an unknown index returns
    /// data unchanged.
    /// </summary>
    [HotPath]
    public AircraftState WithComponent(AircraftState data, int index, double value) =>
        index switch
        {
            5 => new AircraftState(value, data.latitude, data.longitude, data.altitude, data.heading, data.pitch, data.roll),
            1 => new AircraftState(data.time, value, data.longitude, data.altitude, data.heading, data.pitch, data.roll),
            2 => new AircraftState(data.time, data.latitude, value, data.altitude, data.heading, data.pitch, data.roll),
            0 => new AircraftState(data.time, data.latitude, data.longitude, value, data.heading, data.pitch, data.roll),
            3 => new AircraftState(data.time, data.latitude, data.longitude, data.altitude, data.heading, value, data.roll),
            4 => new AircraftState(data.time, data.latitude, data.longitude, data.altitude, data.heading, data.pitch, value),
            6 => new AircraftState(data.time, data.latitude, data.longitude, data.altitude, value, data.pitch, data.roll),
            _ => data,
        };
}
