using System;

/// <summary>
/// Reads and writes the description of an image reader: its size, pixel traits, file format, file,
/// value mapping and gamma. Read back, the description gives a node without pixels
/// (<see cref="ConstantImageNode"/>).
/// </summary>
internal sealed class ImageNodeConfigurator : ConfiguratorObject<IMeasurement>
{
    internal static readonly SingletonBase<ImageNodeConfigurator> Instance = new DefaultSingleton<ImageNodeConfigurator>();

    public static ImageNodeConfigurator Default => Instance.GetInstance();

    private readonly ClassType schema;

    public override ConfigType Schema => schema;

    protected override IMeasurement Deserialize(ConfigValue value)
    {
        if (ReferenceEquals(value.ValueType, schema))
        {
            return new ConstantImageNode(value.GetInt("width"), value.GetInt("height"), ErrorFactory.FormatType.Get(value, "traits"),
                ImageDefaults.Parse(value.GetString("format")), value.GetPath("path"), ColorMapping.Descriptor.Get(value, "mapping"), value.GetNumber("gamma"));
        }
        return base.Deserialize(value);
    }

    /// <summary>Always a value, so that <see cref="ImageNodeBase.ToConfig"/> is not called back.</summary>
    protected override ConfigValue ToValueCore(IMeasurement image)
    {
        return schema.CreateValue().NewInstance().SetNumber("width", image.Count).SetNumber("height", image.Precision)
            .SetChild("traits", ErrorFactory.FormatType.ToValue(image.Render)).SetString("format", image.Bounds?.Key)
            .SetPath("path", image.ajng).SetChild("mapping", ColorMapping.Descriptor.ToValue(image.Mode)).SetNumber("gamma", image.Magnitude);
    }

    [Constructor]
    public ImageNodeConfigurator()
    {
        schema = ClassType.NewBuilder("Tinman.Image.Info", TerrainCacheConfig.Instance).Factory(this)
            .Field("width", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0")
            .Field("height", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0")
            .Field("traits", (INamed)ErrorFactory.FormatType, (string)null)
            .Field("format", ConfigType.String, ConfigValue.NewString(ImageDefaults.Default.Key), null)
            .Field("path", ConfigType.Path, (string)null)
            .Field("mapping", (INamed)ColorMapping.Descriptor, ColorMapping.Descriptor.ToValue(ColorMapping.Identity), null)
            .Field("gamma", ConfigType.Number, ConfigValue.OneValue, null)
            .Build();
    }
}
