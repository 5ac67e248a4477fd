/// <summary>
/// Converts heightmap brush shapes to and from configuration values.
/// </summary>
internal sealed class ShapeDescriptor : DescriptorBase<Shape>
{
    private readonly ClassType _type;

    /// <summary>The class type of shape values (fields shape, falloff, layer, samples).</summary>
    public ClassType Definition => _type;

    public override ConfigType Schema => _type;

    public override ConfigValue Serialize(Shape value)
    {
        return value == null ? ConfigValue.NullValue : value.ToConfig();
    }

    /// <summary>
    /// One sample gives a single-sample shape; more samples give a sample set whose channels are
    /// those any of the samples uses.
    /// </summary>
    protected override Shape Deserialize(ConfigValue value)
    {
        if (value.ValueType == _type)
        {
            IVectorShape shape = ShapeBase.AllShapes.ReadChild(value, "shape");
            double falloff = value.GetNumber("falloff");
            int layer = value.GetInt("layer");
            Sample[] samples = Sample.Serializer.GetArray(value.GetChild("samples", false));
            if (samples == null || samples.Length == 0)
            {
                return Shape.FromSample(shape, Sample.Empty, falloff, layer);
            }

            if (samples.Length == 1)
            {
                return Shape.FromSample(shape, samples[0], falloff, layer);
            }

            BufferOptions options = BufferOptions.None;
            for (int i = 0; i < samples.Length; i++)
            {
                options |= samples[i].Mask;
            }

            ChannelIndex channels = new ChannelIndex(samples.Length, options);
            for (int i = 0; i < samples.Length; i++)
            {
                channels.Assign(i, samples[i], options);
            }

            return Shape.FromSamples(shape, channels, falloff, layer);
        }

        return base.Deserialize(value);
    }

    [Constructor]
    public ShapeDescriptor()
    {
        _type = ClassType.NewBuilder("Tinman.Heightmap.Shape", TerrainCacheConfig.Instance)
            .With("shape", ShapeBase.AllShapes, "# != null")
            .With("falloff", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0")
            .With("layer", ConfigType.Number, ConfigValue.ZeroValue)
            .With("samples", Sample.Serializer.Name.MakeArray())
            .Build();
    }

    internal static readonly SingletonBase<ShapeDescriptor> Instance = new DefaultSingleton<ShapeDescriptor>();
}
