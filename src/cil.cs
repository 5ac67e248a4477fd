using System;

/// <summary>
/// The layout of the samples of a raw image file: how many samples a pixel has and which is red,
/// green, blue and alpha (-1 for none), their bits, sign, byte order and whether they are floats.
/// </summary>
internal sealed class cil
{
    /// <summary>Byte order of 16- and 32-bit samples.</summary>
    public readonly ByteOrder uwe;

    /// <summary>Traits of the image read with the layout.</summary>
    public readonly RenderFlags2 amjp;

    /// <summary>True for 32-bit float samples.</summary>
    public readonly bool amjl;

    /// <summary>Bits per sample: 8, 16 or 32.</summary>
    public readonly int amjk;

    /// <summary>True for unsigned integer samples.</summary>
    public readonly bool amjo;

    /// <summary>Samples a pixel.</summary>
    public readonly int uwh;

    public readonly int uwj, uwg, uwi, uwf;

    private cil(int samples, int red, int green, int blue, int alpha, int bits, bool unsigned, bool floating, ByteOrder order)
    {
        uwh = samples;
        uwj = red;
        uwg = green;
        uwi = blue;
        uwf = alpha;
        amjk = bits;
        amjo = unsigned;
        amjl = floating;
        uwe = order;
        amjp = (red == green && green == blue ? RenderFlags2.Gray : RenderFlags2.Rgb) | (alpha >= 0 ? RenderFlags2.Alpha : RenderFlags2.None) | (bits > 8 ? RenderFlags2.Wide : RenderFlags2.None);
    }

    public static readonly cil Gray8 = new cil(1, 0, 0, 0, -1, 8, true, false, ByteOrder.LittleEndian);
    public static readonly cil Gray16 = new cil(1, 0, 0, 0, -1, 16, true, false, ByteOrder.LittleEndian);
    public static readonly cil Gray16BigEndian = new cil(1, 0, 0, 0, -1, 16, true, false, ByteOrder.BigEndian);
    public static readonly cil SignedGray16 = new cil(1, 0, 0, 0, -1, 16, false, false, ByteOrder.LittleEndian);
    public static readonly cil GrayFloat = new cil(1, 0, 0, 0, -1, 32, false, true, ByteOrder.LittleEndian);
    public static readonly cil Rgb8 = new cil(3, 0, 1, 2, -1, 8, true, false, ByteOrder.LittleEndian);
    public static readonly cil Rgba8 = new cil(4, 0, 1, 2, 3, 8, true, false, ByteOrder.LittleEndian);
    public static readonly cil Bgr8 = new cil(3, 2, 1, 0, -1, 8, true, false, ByteOrder.LittleEndian);
    public static readonly cil Bgra8 = new cil(4, 2, 1, 0, 3, 8, true, false, ByteOrder.LittleEndian);
    public static readonly cil Rgb16 = new cil(3, 0, 1, 2, -1, 16, true, false, ByteOrder.LittleEndian);
    public static readonly cil Rgba16 = new cil(4, 0, 1, 2, 3, 16, true, false, ByteOrder.LittleEndian);

    /// <summary>The layouts by name, for the configuration of raw images.</summary>
    public static IBinder<cil> amji => layouts.GetInstance();

    private static IBinder<cil> CreateLayouts()
    {
        IBuilder<cil> builder = EnumFactory<cil>.Create("Tinman.Image.RawLayout", (TinmanModule)TerrainCacheConfig.Instance, (Equality<cil>)null, (ItemAction<cil>)null, false);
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

    private static readonly SingletonBase<IBinder<cil>> layouts = new FactorySingleton<IBinder<cil>>(new FactoryMethod<IBinder<cil>>(CreateLayouts));
}
