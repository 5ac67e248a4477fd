/// <summary>Shared config descriptors for the layer options of heightmaps.</summary>
internal static partial class LayerSet
{
    private static readonly SingletonBase<IBinder<BufferOptions>> descriptorInstance = new FactorySingleton<IBinder<BufferOptions>>(new FactoryMethod<IBinder<BufferOptions>>(LayerSet.CreateDescriptor));

    /// <summary>The config enum of the layer options, built on first use.</summary>
    public static IBinder<BufferOptions> Descriptor
    {
        get { return descriptorInstance.GetInstance(); }
    }

    private static IBinder<BufferOptions> CreateDescriptor()
    {
        IBuilder<BufferOptions> options = EnumFactory<BufferOptions>.Create("Tinman.Heightmap.Layers", (TinmanModule)TerrainCacheConfig.Instance, null, null, false);
        options.Add("None", BufferOptions.None, null);
        options.Add("Elevation", BufferOptions.Elevation, null);
        options.Add("Texture", BufferOptions.Texture, null);
        options.Add("Material", BufferOptions.Material, null);
        options.Add("Displacement", BufferOptions.Displacement, null);
        options.Add("Coverage", BufferOptions.Coverage, null);
        options.Add("All", BufferOptions.All, null);
        return options.Build(false, false);
    }

    public static IBinder<BufferOptions> Serializer
    {
        get { return Descriptor; }
    }

    public static IBinder<BufferOptions> Configurator
    {
        get { return Descriptor; }
    }

    public static IBinder<BufferOptions> OptionsConfig
    {
        get { return Descriptor; }
    }

    /// <summary>
    /// The channel after kind in the order Elevation, Texture, Material, Displacement, Coverage;
    /// None after Coverage.
    /// </summary>
    public static BufferOptions Next(BufferOptions kind)
    {
        switch (kind)
        {
            case BufferOptions.Displacement:
                return BufferOptions.Coverage;
            case BufferOptions.Coverage:
                return BufferOptions.None;
            default:
                return (BufferOptions)((int)kind << 1);
        }
    }
}
