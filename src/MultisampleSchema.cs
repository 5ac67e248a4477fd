/// <summary>
/// Maps Multisample to and from a config value of type Tinman.Graphics.Multisample, which has one
/// integer field, count, defaulting to 1. Serialize writes count into a new instance. Deserialize
/// reads count only when the value's type is that exact type object and goes through the
/// constructor, so the count is clamped again. Every other value is left to the base.
/// </summary>
internal sealed class MultisampleSchema : DescriptorBase<Multisample>
{
    readonly ClassType _multisampleCountProperty;

    public override ConfigType Schema => _multisampleCountProperty;

    public override ConfigValue Serialize(Multisample value) =>
        _multisampleCountProperty
            .CreateValue()
            .NewInstance()
            .SetLong("count", (long)value.count);

    protected override Multisample Deserialize(ConfigValue value)
    {
        if ((object)value.ValueType == _multisampleCountProperty)
            return new Multisample(value.GetInt("count"));
        return base.Deserialize(value);
    }

    [Constructor]
    public MultisampleSchema() => _multisampleCountProperty =
        ClassType.NewBuilder("Tinman.Graphics.Multisample", (TinmanModule)ResourcePackage.Instance)
            .Add("count", ConfigType.Int, ConfigValue.OneValue, (string)null)
            .Build();

    internal static readonly SingletonBase<MultisampleSchema> Instance = new DefaultSingleton<MultisampleSchema>();
}
