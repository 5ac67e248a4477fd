using System;

/// <summary>The per-block operations a heightmap copy can apply, and their config serializer.</summary>
internal static class RenderOps
{
    /// <summary>Leaves blocks as they are; written as a null config value.</summary>
    public static readonly IRenderTarget2 None = new NoRenderOp();

    public static IBinder<IRenderTarget2> Serializer
    {
        get
        {
            return RenderOpSerializer.Instance.GetInstance();
        }
    }

    private sealed class NoRenderOp : IRenderTarget2
    {
        public int Length => 0;

        public void Draw(CubemapRect rect, HeightmapRegion region)
        {
            // Copies the block unchanged.
        }

        public ConfigValue ToConfig()
        {
            return ConfigValue.NullValue;
        }
    }
}

/// <summary>The render targets a heightmap export uses when the caller names none.</summary>
internal static class RenderTargets
{
    public static IRenderTarget2 Default => RenderOps.None;
}

internal sealed class RenderOpSerializer : ConfiguratorObject<IRenderTarget2>
{
    private readonly ClassType opType;
    internal readonly ClassType BlurType;

    public override ConfigType Schema => opType;

    /// <summary>A missing op is <see cref="RenderOps.None"/>.</summary>
    protected override IRenderTarget2 NullInstance()
    {
        return RenderOps.None;
    }

    protected override IRenderTarget2 Deserialize(ConfigValue value)
    {
        if ((object)value.ValueType == (object)BlurType)
        {
            return BlurKernel.Create(value.GetInt("radius"), LayerSet.Descriptor.Get(value, "layers"));
        }
        return base.Deserialize(value);
    }

    [Constructor]
    public RenderOpSerializer()
    {
        opType = ClassType.NewBuilder("Tinman.Heightmap.Op", TerrainCacheConfig.Instance)
            .MakeAbstract()
            .SetFactory(this)
            .Build();
        BlurType = ClassType.NewBuilder("Tinman.Heightmap.Op.Blur", TerrainCacheConfig.Instance)
            .Extend(opType)
            .AddField("radius", ConfigType.Integer, "# >= 0")
            .AddField("layers", LayerSet.Descriptor, LayerSet.Descriptor.ToValue(BufferOptions.Elevation))
            .Build();
    }

    internal static readonly SingletonBase<RenderOpSerializer> Instance = new DefaultSingleton<RenderOpSerializer>();
}
