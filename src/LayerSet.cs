/// <summary>Shared config descriptors for the layer options of heightmaps.</summary>
internal static class LayerSet
{
    private static readonly SingletonBase<IBinder<BufferOptions>> descriptorInstance = new FactorySingleton<IBinder<BufferOptions>>(new FactoryMethod<IBinder<BufferOptions>>(LayerSet.CreateDescriptor));

    /// <summary>The config enum of the layer options, built on first use.</summary>
    public static IBinder<BufferOptions> Descriptor
    {
        get { return descriptorInstance.GetInstance(); }
    }

    private static IBinder<BufferOptions> CreateDescriptor()
    {
        IBuilder<BufferOptions> options = EnumFactory<BufferOptions>.Create("Tinman.Heightmap.Layers", (TinmanModule)TerrainCacheConfig.Instance, (Equality<BufferOptions>)null, (ItemAction<BufferOptions>)null, false);
        options.Add("None", BufferOptions.None, null);
        options.Add("Cached", BufferOptions.Cached, null);
        options.Add("Dirty", BufferOptions.Dirty, null);
        options.Add("Locked", BufferOptions.Locked, null);
        options.Add("Hidden", BufferOptions.Hidden, null);
        options.Add("Default", BufferOptions.Default, null);
        return options.Build(false, false);
    }
}
