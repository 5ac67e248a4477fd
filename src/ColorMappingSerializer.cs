/// <summary>Converts colour mappings to and from configuration values (value range and channel range).</summary>
internal sealed class ColorMappingSerializer : DescriptorBase<ColorMapping>
{
    internal static readonly SingletonBase<ColorMappingSerializer> Instance = new DefaultSingleton<ColorMappingSerializer>();

    private readonly ClassType schema;

    public override ConfigType Schema => schema;

    public override ConfigValue Serialize(ColorMapping mapping)
    {
        // Undefined is stored as a null config value, and a null value of this schema reads back as Undefined.
        if (mapping.IsUndefined)
            return ConfigValue.NullValue;
        return schema.Prototype().NewInstance().SetNumber("minimum", mapping.Minimum).SetNumber("maximum", mapping.Maximum)
            .SetNumber("low", mapping.Low).SetNumber("high", mapping.High);
    }

    protected override ColorMapping Deserialize(ConfigValue value)
    {
        if ((object)value.ValueType == (object)schema)
        {
            if (value.IsNull)
                return ColorMapping.Undefined;
            return new ColorMapping(value.GetNumber("minimum"), value.GetNumber("maximum"), value.GetNumber("low"), value.GetNumber("high"));
        }
        return base.Deserialize(value);
    }

    [Constructor]
    public ColorMappingSerializer()
    {
        // Low and high default to the full 24-bit channel range that every standard mapping uses.
        schema = ClassType.NewBuilder("Tinman.Image.ColorMapping", TerrainCacheConfig.Instance)
            .Field("minimum", ConfigType.Number, null).Field("maximum", ConfigType.Number, null)
            .Field("low", ConfigType.Number, ConfigValue.ZeroValue, null)
            .Field("high", ConfigType.Number, new NumberConfigValue(16777215.0), null).Build();
    }
}
