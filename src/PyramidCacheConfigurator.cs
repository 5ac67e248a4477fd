/// <summary>Reads and writes pyramid caches in configuration: a "Tinman.Pyramid.Cache" value makes a new, empty cache.</summary>
internal sealed class PyramidCacheConfigurator : ConfiguratorObject<PyramidCache>
{
    internal readonly ClassType CacheSchema;

    public override ConfigType Schema
    {
        get { return CacheSchema; }
    }

    protected override PyramidCache Deserialize(ConfigValue value)
    {
        if ((object)value.ValueType == (object)CacheSchema)
            return new PyramidCache();
        return base.Deserialize(value);
    }

    [Constructor]
    public PyramidCacheConfigurator()
    {
        CacheSchema = ClassType.NewBuilder("Tinman.Pyramid.Cache", TerrainCacheConfig.Instance)
            .Factory(this)
            .Build();
    }

    internal static readonly SingletonBase<PyramidCacheConfigurator> Instance = new DefaultSingleton<PyramidCacheConfigurator>();
}
