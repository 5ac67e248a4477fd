/// <summary>
/// The configuration binding of pyramid caches, and the shared cache that the terrain module sizes,
/// reports and clears.
/// </summary>
internal sealed partial class PyramidCache : IFactory
{
    private static PyramidCache shared;

    public static IBinder<PyramidCache> Configurator => PyramidCacheConfigurator.Instance.GetInstance();

    public static IBinder<PyramidCache> Serializer => Configurator;

    /// <summary>The shared cache, made on first use.</summary>
    public static PyramidCache Factory
    {
        get
        {
            lock (typeof(PyramidCache))
            {
                return shared ??= new PyramidCache();
            }
        }
    }

    /// <summary>The memory budget of the pyramid caches in megabytes.</summary>
    public static int CacheSizeMb => TerrainCacheConfig.GetCacheSizeMb();

    /// <summary>Disposes the shared cache and the pyramids it holds; the next use makes a new one.</summary>
    public static void ClearCache()
    {
        PyramidCache cache;
        lock (typeof(PyramidCache))
        {
            cache = shared;
            shared = null;
        }
        cache?.Dispose();
    }

    public ConfigValue ToConfig() => PyramidCacheConfigurator.Instance.GetInstance().CacheSchema.GetPrototype().NewInstance().Resolve(this);

    /// <summary>Called at module start so that the shared cache's type is set up.</summary>
    public void Initialize()
    {
    }
}
