using System;

/// <summary>
/// The layout of the samples of a raw image file: how many samples a pixel has and which is red,
/// green, blue and alpha (-1 for none), their bits, sign, byte order and whether they are floats.
/// </summary>
internal sealed class RawLayout
{
    /// <summary>Byte order of 16- and 32-bit samples.</summary>
    public readonly ByteOrder Order;

    /// <summary>Traits of the image read with the layout.</summary>
    public readonly RenderFlags2 Traits;

    /// <summary>True for 32-bit float samples.</summary>
    public readonly bool IsFloat;

    /// <summary>Bits per sample: 8, 16 or 32.</summary>
    public readonly int Bits;

    /// <summary>True for unsigned integer samples.</summary>
    public readonly bool IsUnsigned;

    /// <summary>Samples a pixel.</summary>
    public readonly int Samples;

    public readonly int Red, Green, Blue, Alpha;

    private RawLayout(int samples, int red, int green, int blue, int alpha, int bits, bool unsigned, bool floating, ByteOrder order)
    {
        Samples = samples;
        Red = red;
        Green = green;
        Blue = blue;
        Alpha = alpha;
        Bits = bits;
        IsUnsigned = unsigned;
        IsFloat = floating;
        Order = order;
        Traits = (red == green && green == blue ? RenderFlags2.Gray : RenderFlags2.Rgb) | (alpha >= 0 ? RenderFlags2.Alpha : RenderFlags2.None) | (bits > 8 ? RenderFlags2.Wide : RenderFlags2.None);
    }

    public static readonly RawLayout Gray8 = new RawLayout(1, 0, 0, 0, -1, 8, true, false, ByteOrder.LittleEndian);
    public static readonly RawLayout Gray16 = new RawLayout(1, 0, 0, 0, -1, 16, true, false, ByteOrder.LittleEndian);
    public static readonly RawLayout Gray16BigEndian = new RawLayout(1, 0, 0, 0, -1, 16, true, false, ByteOrder.BigEndian);
    public static readonly RawLayout SignedGray16 = new RawLayout(1, 0, 0, 0, -1, 16, false, false, ByteOrder.LittleEndian);
    public static readonly RawLayout GrayFloat = new RawLayout(1, 0, 0, 0, -1, 32, false, true, ByteOrder.LittleEndian);
    public static readonly RawLayout Rgb8 = new RawLayout(3, 0, 1, 2, -1, 8, true, false, ByteOrder.LittleEndian);
    public static readonly RawLayout Rgba8 = new RawLayout(4, 0, 1, 2, 3, 8, true, false, ByteOrder.LittleEndian);
    public static readonly RawLayout Bgr8 = new RawLayout(3, 2, 1, 0, -1, 8, true, false, ByteOrder.LittleEndian);
    public static readonly RawLayout Bgra8 = new RawLayout(4, 2, 1, 0, 3, 8, true, false, ByteOrder.LittleEndian);
    public static readonly RawLayout Rgb16 = new RawLayout(3, 0, 1, 2, -1, 16, true, false, ByteOrder.LittleEndian);
    public static readonly RawLayout Rgba16 = new RawLayout(4, 0, 1, 2, 3, 16, true, false, ByteOrder.LittleEndian);

    /// <summary>The layouts by name, for the configuration of raw images.</summary>
    public static IBinder<RawLayout> Layouts => layouts.GetInstance();

    private static IBinder<RawLayout> CreateLayouts()
    {
        IBuilder<RawLayout> builder = EnumFactory<RawLayout>.Create("Tinman.Image.RawLayout", (TinmanModule)TerrainCacheConfig.Instance, (Equality<RawLayout>)null, (ItemAction<RawLayout>)null, false);
        builder.Add("Gray8", Gray8, null);
        builder.Add("Gray16", Gray16, null);
        builder.Add("Gray16BE", Gray16BigEndian, null);
        builder.Add("SignedGray16", SignedGray16, null);
        builder.Add("GrayFloat", GrayFloat, null);
        builder.Add("RGB8", Rgb8, null);
        builder.Add("RGBA8", Rgba8, null);
        builder.Add("BGR8", Bgr8, null);
        builder.Add("BGRA8", Bgra8, null);
        builder.Add("RGB16", Rgb16, null);
        builder.Add("RGBA16", Rgba16, null);
        return builder.Build(false, false);
    }

    private static readonly SingletonBase<IBinder<RawLayout>> layouts = new FactorySingleton<IBinder<RawLayout>>(new FactoryMethod<IBinder<RawLayout>>(CreateLayouts));
}
