/// <summary>The config form of intervals.</summary>
internal static class IntervalUtil
{
    public static readonly IBinder<Interval> IntervalOperations = new IntervalDescriptor();
}

/// <summary>Reads and writes an Interval as a config value with the fields min and max.</summary>
internal sealed class IntervalDescriptor : DescriptorBase<Interval>
{
    private readonly ClassType type;

    public override ConfigType Schema => type;

    [Constructor]
    public IntervalDescriptor()
    {
        type = ClassType.NewBuilder("Tinman.Math.Interval", DiagnosticsModule.Instance)
            .AddField("min", ConfigType.Number, null)
            .AddField("max", ConfigType.Number, null)
            .Build();
    }

    public override ConfigValue Serialize(Interval value) =>
        type.CreateValue().NewInstance().SetNumber("min", value.Min).SetNumber("max", value.Max);

    protected override Interval Deserialize(ConfigValue value)
    {
        if (!ReferenceEquals(value.ValueType, type))
            return base.Deserialize(value);
        return new Interval(value.GetNumber("min"), value.GetNumber("max"));
    }
}
