using System;

/// <summary>The formats by the names that textures and render targets use, and the format configuration enum.</summary>
internal sealed partial class PixelFormat
{
    private static readonly SingletonBase<IBinder<PixelFormat>> configurator = new FactorySingleton<IBinder<PixelFormat>>(new FactoryMethod<IBinder<PixelFormat>>(CreateConfigurator));

    /// <summary>Eight bits a channel.</summary>
    public static PixelFormat Rgba8 => Rgba8888;
    public static PixelFormat Rgba => Rgba8888;
    public static PixelFormat Default => Rgba8888;

    /// <summary>The block-compressed format of textures without transparency.</summary>
    public static PixelFormat Opaque => Dxt1;

    /// <summary>Uncompressed, eight bits a channel packed in 32-bit texels.</summary>
    public static PixelFormat Packed => Rgba8888;

    /// <summary>Sixteen bits a channel.</summary>
    public static PixelFormat Rgba16 => Rgba64;

    /// <summary>Wide channels kept linear, for values outside the unit range.</summary>
    public static PixelFormat RgbaHalf => Rgba64Linear;

    /// <summary>The format configuration enum; "auto" stands for no format (the image's own).</summary>
    public static IBinder<PixelFormat> Configurator => configurator.GetInstance();
    public static IBinder<PixelFormat> Registry => Configurator;

    public string Name => Id;
    public string UniformName => Id;

    /// <summary>The smallest level edge a texture of this format has: one block.</summary>
    public int PixelSize => BlockSize;

    /// <summary>A requested width or height as a texture of this format takes it.</summary>
    public int Map(int size) => ActualWidth(size);

    private static IBinder<PixelFormat> CreateConfigurator()
    {
        IBuilder<PixelFormat> builder = EnumFactory<PixelFormat>.Create("Tinman.Texture.Format", (TinmanModule)TerrainCacheConfig.Instance, (Equality<PixelFormat>)null, (ItemAction<PixelFormat>)null, false);
        builder.Add("auto", null, null);
        foreach (PixelFormat format in new[] { Dxt1, Dxt5, Bc4, Luminance8, R8, R16, Rg88, Rgb565, Bgr565, Rgba8888, Abgr1555, Argb1555,
            Argb4444, Abgr4444, Abgr8888, Argb2101010, Rgb2101010, Rgba64, Rgba64Linear })
            builder.Add(format.Id.ToLowerInvariant(), format, null);
        return builder.Build(false, false);
    }
}
