// Stand-in for the graphics device: no driver, textures and render targets are kept in memory.
using System;

/// <summary>A texture of the stand-in device: its layers, each a chain of mip levels in memory.</summary>
internal sealed class StandInTexture : ResourceBase, IGridSlice
{
    private SampleLevel[] layers;
    private int offsetX;
    private int offsetY;
    private int offsetZ;

    /// <summary>Takes the layers over: the texture disposes them.</summary>
    public StandInTexture(int id, SampleLevel[] layers)
    {
        Id = id;
        this.layers = layers;
    }

    public int Id { get; }

    public int LayerCount => layers.Length;

    /// <summary>The pixels of a layer's top level, as they were last written.</summary>
    public ColorBuffer ReadLayer(int layer)
    {
        SampleLevel level = layers[layer];
        ColorBuffer pixels = ColorBuffer.Create(level.Width, level.Height);
        level.WriteRegion(pixels);
        return pixels;
    }

    public override ValueKind Usage => ValueKind.Texture;

    public override long ByteSize
    {
        get
        {
            long size = 0;
            foreach (SampleLevel level in layers)
            {
                size += level.ByteSize;
            }
            return size;
        }
    }

    protected override string DebugName => "Texture";

    public PixelFormat Range => layers[0].Format;

    public bool IsEmpty => layers.Length == 0;

    /// <summary>The mip level count.</summary>
    public int Span => layers[0].LevelCount;

    public int OffsetX => offsetX;

    public int OffsetY => offsetY;

    public int OffsetZ => offsetZ;

    /// <summary>Writes the level's pixels into layer z at (x, y), cut at the layer's edge.</summary>
    public void Slice(SampleLevel level, int x = 0, int y = 0, int z = 0, int width = int.MaxValue, int height = int.MaxValue)
    {
        offsetX = x;
        offsetY = y;
        offsetZ = z;
        Paste(layers[z], level, x, y, width, height);
    }

    /// <summary>Writes the pixels of level into target at (x, y), cut at the target's edge.</summary>
    public static void Paste(SampleLevel target, SampleLevel level, int x, int y, int width = int.MaxValue, int height = int.MaxValue)
    {
        ColorBuffer source = ColorBuffer.Create(level.Width, level.Height);
        level.WriteRegion(source);
        ColorBuffer pixels = ColorBuffer.Create(target.Width, target.Height);
        target.WriteRegion(pixels);
        width = Math.Min(Math.Min(width, level.Width), target.Width - x);
        height = Math.Min(Math.Min(height, level.Height), target.Height - y);
        for (int row = 0; row < height; row++)
        {
            for (int column = 0; column < width; column++)
            {
                pixels.SetPixel(x + column, y + row, source.GetPixel(column, row));
            }
        }
        target.ReadRegion(pixels);
    }

    protected override void ReleaseResources()
    {
        DisposableHelper<SampleLevel>.DisposeArray(layers);
        base.ReleaseResources();
    }
}

/// <summary>A cube texture of the stand-in device: six faces in memory.</summary>
internal sealed class StandInCubeTexture : TextureCubeBase
{
    private readonly SampleLevel[] faces = new SampleLevel[6];

    public StandInCubeTexture(int id, int size, PixelFormat format, int levels, bool mipmapped) : base(size, format, levels, mipmapped)
    {
        Id = id;
    }

    public int Id { get; }

    public override nint Samples => 1;

    /// <summary>The face as last copied, or null before any copy.</summary>
    public SampleLevel GetFace(Orientation face) => faces[(int)face];

    public override void CopyFace(SampleLevel level, Orientation face, int x = 0, int y = 0)
    {
        SampleLevel target = faces[(int)face] ??= texture.CreateTexture(size, size, layers);
        target.Flag = level.Flag;
        StandInTexture.Paste(target, level, x, y);
    }

    protected override void ReleaseResources()
    {
        DisposableHelper<SampleLevel>.DisposeArray(faces);
        base.ReleaseResources();
    }
}

/// <summary>A render target of the stand-in device: its color pixels, and the texture Present copies them to.</summary>
internal sealed class StandInTarget : SurfaceBase
{
    private readonly StandInTexture texture;
    private readonly ColorBuffer pixels;
    private readonly nint samples;

    public StandInTarget(int id, int width, int height, SurfaceFlags flags, int samples)
        : base(flags, 4L * width * height, new Size2(width, height))
    {
        Id = id;
        this.samples = samples;
        pixels = ColorBuffer.Create(width, height);
        PixelFormat format = (flags & (SurfaceFlags.Float16 | SurfaceFlags.Float32)) != 0 ? PixelFormat.RgbaHalf : PixelFormat.Rgba8;
        texture = new StandInTexture(id, new[] { format.CreateTexture(width, height, 1) });
    }

    public int Id { get; }

    /// <summary>The pixels drawn to the target.</summary>
    public ColorBuffer Pixels => pixels;

    /// <summary>The depth the target was last cleared to.</summary>
    public float Depth { get; set; } = 1f;

    public override nint SampleCount => samples;

    public override IGridSlice Device => texture;

    /// <summary>Copies the drawn pixels to the target's texture, for sampling.</summary>
    public override void Present()
    {
        SampleLevel level = texture.Range.CreateTexture(pixels.Width4, pixels.Height4, 1);
        level.ReadRegion(pixels);
        texture.Slice(level);
        level.Dispose();
    }

    protected override void ReleaseResources()
    {
        texture.Dispose();
        base.ReleaseResources();
    }
}

/// <summary>The texture factory of the stand-in device.</summary>
internal sealed class StandInTextureFactory : IGridFactory
{
    private readonly StandInDevice device;

    public StandInTextureFactory(StandInDevice device)
    {
        this.device = device;
    }

    /// <summary>The device memory in bytes: the setting's, else 1 GiB.</summary>
    public long Total => device.Memory;

    /// <summary>The largest texture edge.</summary>
    public int Dimension => 16384;

    /// <summary>No byte budget for texture arrays.</summary>
    public long Capacity => 0;

    public IGridSlice Create(int width, int height, PixelFormat format, int levels = 1, bool clear = true, int samples = 1)
    {
        return new StandInTexture(device.NextId(), new[] { format.CreateTexture(width, height, levels) });
    }

    /// <summary>A texture of one layer per level given; the levels are kept, not copied.</summary>
    public IGridSlice CreateFrom(SampleLevel[] levels, bool clear = true)
    {
        SampleLevel[] layers = new SampleLevel[levels.Length];
        for (int i = 0; i < levels.Length; i++)
        {
            layers[i] = levels[i].Clone();
        }
        return new StandInTexture(device.NextId(), layers);
    }

    public IGridSlice AllocateArray(int width, int height, PixelFormat format, int levels, bool linear, int layers)
    {
        SampleLevel[] array = new SampleLevel[layers];
        for (int i = 0; i < layers; i++)
        {
            array[i] = format.CreateTexture(width, height, levels);
            array[i].Flag = linear;
        }
        return new StandInTexture(device.NextId(), array);
    }

    /// <summary>Every format is kept as it is.</summary>
    public PixelFormat Transform(PixelFormat format, bool linear, PixelFormat fallback = null) => format ?? fallback;

    public Size2 GetSize(int width, int height) => new Size2(Math.Min(width, Dimension), Math.Min(height, Dimension));
}
