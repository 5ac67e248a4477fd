/// <summary>Converts texel buffers to and from configuration values: the TXB stream as base85 text.</summary>
internal sealed class TexelBufferTypes : DescriptorBase<SampleLevel>
{
    private static readonly SingletonBase<TexelBufferTypes> instance = new DefaultSingleton<TexelBufferTypes>();

    private readonly ClassType schema;

    public static TexelBufferTypes Instance { get { return instance.GetInstance(); } }

    public override ConfigType Schema { get { return schema; } }

    /// <summary>The configuration type of texel buffer values.</summary>
    public ConfigType Type { get { return schema; } }

    /// <summary>The binder of texel buffer values: this descriptor.</summary>
    public TexelBufferTypes Binder() { return this; }

    public override ConfigValue Serialize(SampleLevel value)
    {
        return schema.CreateValue().NewInstance().SetString("data", value.ToBase85());
    }

    protected override SampleLevel Deserialize(ConfigValue value)
    {
        // Only values of this schema carry the data text; others go to the base reader.
        if (ReferenceEquals(value.ValueType, schema))
            return SampleLevel.FromBase85(value.GetString("data", true));
        return base.Deserialize(value);
    }

    [Constructor]
    public TexelBufferTypes()
    {
        schema = ClassType.NewBuilder("Tinman.TexelBuffer", (TinmanModule)TerrainCacheConfig.Instance)
            .Add("data", ConfigType.Text, "# != null")
            .Build();
    }
}
