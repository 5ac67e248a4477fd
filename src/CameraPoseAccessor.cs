/// <summary>
/// Exposes a CameraPose as five indexed doubles for generic table and interpolation code: 0 height,
/// 1 latitude, 2 longitude, 3 pitch (the Key slot) and 4 heading. GetComponent, WithComponent,
/// GetAlignment and IndexOfKind must all agree on this numbering. Build reads one column of a
/// component-major array back into a pose.
/// </summary>
[Flag, Inline]
internal struct CameraPoseAccessor : IComponentLayout<CameraPose>
{
    public int ComponentCount => 5;

    public SlotKind Kind => SlotKind.Height;

    /// <summary>
    /// Index 1 is treated as a latitude, 2 and 4 as angles, and height, pitch or any other index as
    /// plain linear values.
    /// </summary>
    [HotPath]
    public Alignment3 GetAlignment(int index) =>
        index switch
        {
            1 => Alignment3.Latitude,
            2 or 4 => Alignment3.Angle,
            _ => Alignment3.Linear,
        };

    /// <summary>
    /// An index outside 0..4 yields NaN rather than throwing.
    /// </summary>
    [HotPath]
    public double GetComponent(CameraPose pose, int index) =>
        index switch
        {
            3 => pose.Pitch,
            1 => pose.Latitude,
            2 => pose.Longitude,
            0 => pose.Height,
            4 => pose.Heading,
            _ => MathUtil.NaN,
        };

    /// <summary>
    /// Kinds not listed, including Pitch itself, map to -1; pitch is reached only through the Key
    /// kind.
    /// </summary>
    [HotPath]
    public int IndexOfKind(SlotKind index) =>
        index switch
        {
            SlotKind.Key => 3,
            SlotKind.Latitude => 1,
            SlotKind.Longitude => 2,
            SlotKind.Height => 0,
            SlotKind.Heading => 4,
            _ => -1,
        };

    /// <summary>
    /// data is indexed [component][column], and each value is normalized for its alignment before
    /// use; for example, Key maps to index 3 with Linear alignment, so data[3][column] becomes the
    /// first constructor argument, pitch.
    /// </summary>
    [HotPath]
    public CameraPose Build(double[][] data, int column)
    {
        var index = IndexOfKind(SlotKind.Key);
        var v1 = Interpolator.Normalize(data[index][column], GetAlignment(index));
        index = IndexOfKind(SlotKind.Latitude);
        var v2 = Interpolator.Normalize(data[index][column], GetAlignment(index));
        index = IndexOfKind(SlotKind.Longitude);
        var v3 = Interpolator.Normalize(data[index][column], GetAlignment(index));
        index = IndexOfKind(SlotKind.Height);
        var v4 = Interpolator.Normalize(data[index][column], GetAlignment(index));
        index = IndexOfKind(SlotKind.Heading);
        var v5 = Interpolator.Normalize(data[index][column], GetAlignment(index));

        return new CameraPose(v1, v2, v3, v4, v5);
    }

    /// <summary>
    /// An unknown index returns the pose unchanged.
    /// </summary>
    [HotPath]
    public CameraPose WithComponent(CameraPose pose, int index, double value) =>
        index switch
        {
            3 => new CameraPose(value, pose.Latitude, pose.Longitude, pose.Height, pose.Heading),
            1 => new CameraPose(pose.Pitch, value, pose.Longitude, pose.Height, pose.Heading),
            2 => new CameraPose(pose.Pitch, pose.Latitude, value, pose.Height, pose.Heading),
            0 => new CameraPose(pose.Pitch, pose.Latitude, pose.Longitude, value, pose.Heading),
            4 => new CameraPose(pose.Pitch, pose.Latitude, pose.Longitude, pose.Height, value),
            _ => pose,
        };
}
