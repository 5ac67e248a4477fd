/// <summary>
/// Defines configuration schemas for the two canvas sources under a shared base class and turns
/// configuration values back into source objects. Deserialize matches the value's type exactly
/// against each subclass schema, reads its fields and builds a HeightmapSource or PyramidSource;
/// any other type is left to the base class. One shared instance is reached through Instance, and
/// the sources use its schemas to build their own configuration values.
/// </summary>
sealed class SourceSchemas : ConfiguratorObject<IDataSession>
{
    internal readonly ClassType HeightmapSchema;
    internal readonly ClassType PyramidSchema;
    readonly ClassType baseSchema;
    internal readonly static SingletonBase<SourceSchemas> Instance = new DefaultSingleton<SourceSchemas>();
    [Constructor]
    public SourceSchemas()
    {
        baseSchema = ClassType.NewBuilder("Tinman.Canvas", TerrainCacheConfig.Instance).With().WithConfigurator(this).BuildClass();
        // Heightmap fields: a non-null source, an optional layer, smooth defaulting to false, and
        // block defaulting to 128 and required to be positive.
        HeightmapSchema = ClassType.NewBuilder("Tinman.Canvas.HeightmapSource", TerrainCacheConfig.Instance).SetSuperClass(baseSchema).Field("source", BaseLayer.Descriptor, "# != null").Field("layer", PixelNodeBase.Catalog).Field("smooth", ConfigType.ConditionType, ConfigValue.FalseValue).Field("block", ConfigType.CountType, ConfigValue.NewNumber(128), "# > 0").BuildClass();
        // Pyramid fields: a non-null source and two colors whose defaults equal the values set in
        // the PyramidSource constructor.
        PyramidSchema = ClassType.NewBuilder("Tinman.Canvas.PyramidSource", TerrainCacheConfig.Instance).SetSuperClass(baseSchema).Field("source", PixelPyramidBase.SharedCache, "# != null").Field("colorError", PackedColor.BaseColors, PackedColor.BaseColors.ToValue(-4294967296L)).Field("colorVoid", PackedColor.BaseColors, PackedColor.BaseColors.ToValue(-4294901761L)).BuildClass();
    }
    public override ConfigType Schema
    {
        get
        {
            return baseSchema;
        }
    }
    protected override IDataSession Deserialize(ConfigValue config)
    {
        ConfigType type = config.ValueType;
        if (type == HeightmapSchema)
        {
            int block = config.GetInt("block");
            ILayerCanvas source = BaseLayer.Descriptor.BindMember(config, "source");
            ISelector layer = PixelNodeBase.Catalog.BindMember(config, "layer");
            bool smooth = config.GetBool("smooth");
            // The configured block becomes Resolution, replacing the default of 128 set by the
            // CanvasSource constructor.
            return new HeightmapSource(source)
            {
                Resolution = block,
                Layer4 = layer,
                Smooth = smooth
            };
        }
        if (type == PyramidSchema)
        {
            long colorError = PackedColor.BaseColors.BindMember(config, "colorError");
            long colorVoid = PackedColor.BaseColors.BindMember(config, "colorVoid");
            return new PyramidSource(PixelPyramidBase.SharedCache.BindMember(config, "source"))
            {
                ColorError = colorError,
                ColorVoid = colorVoid
            };
        }
        return base.Deserialize(config);
    }
}
