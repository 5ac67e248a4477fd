using System;

/// <summary>The per-block operations a heightmap copy can apply, and their config serializer.</summary>
internal static class RenderOps
{
    /// <summary>Leaves blocks as they are; written as a null config value.</summary>
    public static readonly ICubemapRenderOp None = new NoRenderOp();

    public static IBinder<ICubemapRenderOp> Serializer
    {
        get
        {
            return RenderOpSerializer.Instance.GetInstance();
        }
    }

    private sealed class NoRenderOp : ICubemapRenderOp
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
    public static ICubemapRenderOp Default => RenderOps.None;
}

internal sealed class RenderOpSerializer : ConfiguratorObject<ICubemapRenderOp>
{
    private readonly ClassType opType;
    internal readonly ClassType BlurType;

    public override ConfigType Schema => opType;

    /// <summary>A missing op is <see cref="RenderOps.None"/>.</summary>
    protected override ICubemapRenderOp NullInstance()
    {
        return RenderOps.None;
    }

    protected override ICubemapRenderOp Deserialize(ConfigValue value)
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
