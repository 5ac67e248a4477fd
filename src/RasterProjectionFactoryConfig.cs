/// <summary>
/// Reads and writes the configuration schema for raster projection factories, with fields source,
/// target and transform. Deserialize reads the three children and binds the source raster to the
/// target and transform. Binding failures become configuration errors. Apply collects parse and
/// archive errors into the caller's collector instead of throwing them.
/// </summary>
internal sealed class RasterProjectionFactoryConfig : ConfiguratorObject<ITransformSource> {
    private readonly ClassType schema;
    public override ConfigType Schema {
        get {
            return schema;
        }
    }
    public override void Apply(ConfigValue value, ErrorCollector errors) {
        try {
            // The inner try turns a ParseException into its own diagnostic. The outer try wraps an
            // ArchiveIoException's message as an error message.
            try {
                FromValue(value);
            } catch (ParseException e) {
                errors.Add(e.Diagnostic);
            }
        } catch (ArchiveIoException e) {
            errors.Add((Diagnostic2)ConfigMessageFactory.Create(e.Message, ConfigMessageKind.Error));
        }
    }
    protected override ITransformSource Deserialize(ConfigValue value) {
        Raster source, target;
        ICopyable transform;
        ITransformSource factory;
        // Only values of this exact schema are read here; anything else is passed to the base
        // configurator.
        if ((object)value.ValueType == (object)schema) {
            source = Raster.TypeInfo.ReadChild(value, "source");
            // Target and transform are optional in the schema, so either may read as null. Source
            // has no default value.
            target = Raster.TypeInfo.ReadChild(value, "target");
            transform = ProjectionFactory.TransformType.ReadChild(value, "transform");
            try {
                // Bind's result is cast to RasterProjectionFactory, so a result of any other type
                // fails with an InvalidCastException.
                factory = (RasterProjectionFactory)source.Bind(target, transform);
            } catch (GeorefException e) {
                // A GeorefException from binding is rethrown as an invalid-value configuration
                // message that carries this method as its source.
                throw ConfigMessageFactory.Create(e.Message, ConfigMessageKind.InvalidValue).WithSource("Raster_MapProjectionFactory_Config.DoFromValue");
            }
        } else {
            return base.Deserialize(value);
        }
        return factory;
    }
    [Constructor]
    public RasterProjectionFactoryConfig() {
        // The schema extends the generic map projection descriptor and uses this object as its
        // resolver.
        schema = ClassType.NewBuilder("Tinman.Georef.Projection", (TinmanModule)TerrainCacheConfig.Instance).Extends((INamed)MapProjectionBase.Descriptor).WithResolver((IResolverFactory)this).AddField("source", (INamed)Raster.TypeInfo, (string)null).AddField("target", (INamed)Raster.TypeInfo, (ConfigValue)null, (string)null).AddField("transform", (INamed)ProjectionFactory.TransformType, (ConfigValue)null, (string)null).Build();
    }
    internal static readonly SingletonBase<RasterProjectionFactoryConfig> Factory = new DefaultSingleton<RasterProjectionFactoryConfig>();
}
