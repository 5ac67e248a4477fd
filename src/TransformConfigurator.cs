/// <summary>
/// Reads and writes the datum transforms in configuration, one class type per kind under the
/// abstract "Tinman.Georef.Transform".
/// </summary>
internal sealed class TransformConfigurator : ConfiguratorObject<ICopyable>
{
    internal static readonly SingletonBase<TransformConfigurator> Instance = new DefaultSingleton<TransformConfigurator>();

    private readonly ClassType transformType;
    internal readonly ClassType IdentityType;
    internal readonly ClassType CompoundType;
    internal readonly ClassType HelmertType;
    internal readonly ClassType SimilarityType;

    public override ConfigType Schema => transformType;

    protected override ICopyable Deserialize(ConfigValue value)
    {
        ConfigType type = value.ValueType;
        if (type == IdentityType)
        {
            return IdentityTransform.Instance;
        }
        if (type == CompoundType)
        {
            return new CompoundTransform(FromChild(value, "first"), FromChild(value, "second"));
        }
        if (type == HelmertType)
        {
            return new HelmertTransform(Datum.Definition.ReadChild(value, "source"), Datum.Definition.ReadChild(value, "target"),
                new Vector3(value.GetNumber("dx"), value.GetNumber("dy"), value.GetNumber("dz")),
                new Vector3(value.GetNumber("rx"), value.GetNumber("ry"), value.GetNumber("rz")), value.GetNumber("scale"));
        }
        if (type == SimilarityType)
        {
            return new SimilarityTransform(value.GetNumber("x"), value.GetNumber("y"), value.GetNumber("scale"), value.GetNumber("angle"));
        }
        return base.Deserialize(value);
    }

    [Constructor]
    public TransformConfigurator()
    {
        transformType = ClassType.NewBuilder("Tinman.Georef.Transform", TerrainCacheConfig.Instance).MakeAbstract().WithConfigurator(this).Build();
        IdentityType = ClassType.NewBuilder("Tinman.Georef.Transform.Identity", TerrainCacheConfig.Instance).Extend(transformType).Build();
        CompoundType = ClassType.NewBuilder("Tinman.Georef.Transform.Compound", TerrainCacheConfig.Instance).Extend(transformType)
            .AddField("first", transformType, null, "# != null").AddField("second", transformType, null, "# != null").Build();
        HelmertType = ClassType.NewBuilder("Tinman.Georef.Transform.Helmert", TerrainCacheConfig.Instance).Extend(transformType)
            .AddField("source", Datum.Definition, null, "# != null").AddField("target", Datum.Definition, null, "# != null")
            .AddField("dx", ConfigType.Number, ConfigValue.ZeroValue).AddField("dy", ConfigType.Number, ConfigValue.ZeroValue).AddField("dz", ConfigType.Number, ConfigValue.ZeroValue)
            .AddField("rx", ConfigType.Number, ConfigValue.ZeroValue).AddField("ry", ConfigType.Number, ConfigValue.ZeroValue).AddField("rz", ConfigType.Number, ConfigValue.ZeroValue)
            .AddField("scale", ConfigType.Number, ConfigValue.ZeroValue).Build();
        SimilarityType = ClassType.NewBuilder("Tinman.Georef.Transform.Similarity", TerrainCacheConfig.Instance).Extend(transformType)
            .AddField("x", ConfigType.Number, ConfigValue.ZeroValue).AddField("y", ConfigType.Number, ConfigValue.ZeroValue)
            .AddField("scale", ConfigType.Number, ConfigValue.OneValue).AddField("angle", ConfigType.Number, ConfigValue.ZeroValue).Build();
    }
}
