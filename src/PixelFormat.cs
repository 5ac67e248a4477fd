using System;

/// <summary>
/// A texel encoding: its id, the bits of one texel, the block size it pads to and the texel
/// buffer class that stores it. Instances are unique, so formats compare by reference.
/// </summary>
internal sealed partial class PixelFormat
{
    public static readonly PixelFormat Dxt1 = new PixelFormat("DXT1", 4, 4, RenderFlags2.Rgba | RenderFlags2.BlockCompressed, (w, h, m) => new DxtColorTileWriter(w, h, m));
    public static readonly PixelFormat Dxt5 = new PixelFormat("DXT5", 8, 4, RenderFlags2.Rgba | RenderFlags2.BlockCompressed, (w, h, m) => new DxtAlphaTileWriter(w, h, m));
    public static readonly PixelFormat Bc4 = new PixelFormat("BC4", 4, 4, RenderFlags2.Gray | RenderFlags2.BlockCompressed, (w, h, m) => new DxtAlphaOnlyTileWriter(w, h, m));
    public static readonly PixelFormat Rg88 = new PixelFormat("RG88", 16, 1, RenderFlags2.Gray | RenderFlags2.Alpha, (w, h, m) => new Rg88Codec(w, h, m));
    public static readonly PixelFormat Rgb565 = new PixelFormat("RGB565", 16, 1, RenderFlags2.Rgb, (w, h, m) => new Rgb565Codec(w, h, m));
    public static readonly PixelFormat Rgba8888 = new PixelFormat("RGBA8888", 32, 1, RenderFlags2.Rgba, (w, h, m) => new Rgba8888Codec(w, h, m));
    public static readonly PixelFormat Abgr1555 = new PixelFormat("ABGR1555", 16, 1, RenderFlags2.Rgba, (w, h, m) => new Convert565D(w, h, m));
    public static readonly PixelFormat Argb1555 = new PixelFormat("ARGB1555", 16, 1, RenderFlags2.Rgba, (w, h, m) => new Convert565E(w, h, m));
    public static readonly PixelFormat Argb4444 = new PixelFormat("ARGB4444", 16, 1, RenderFlags2.Rgba, (w, h, m) => new Convert2222B(w, h, m));
    public static readonly PixelFormat Abgr4444 = new PixelFormat("ABGR4444", 16, 1, RenderFlags2.Rgba, (w, h, m) => new Convert8888C(w, h, m));
    public static readonly PixelFormat Abgr8888 = new PixelFormat("ABGR8888", 32, 1, RenderFlags2.Rgba, (w, h, m) => new Convert8888D(w, h, m));
    public static readonly PixelFormat Argb2101010 = new PixelFormat("ARGB2101010", 32, 1, RenderFlags2.Rgba | RenderFlags2.Wide, (w, h, m) => new Convert4444A(w, h, m));
    public static readonly PixelFormat Rgb2101010 = new PixelFormat("RGB2101010", 32, 1, RenderFlags2.Rgba | RenderFlags2.Wide, (w, h, m) => new Convert4444B(w, h, m));
    public static readonly PixelFormat Rgba64 = new PixelFormat("RGBA64", 64, 1, RenderFlags2.Rgba | RenderFlags2.Wide, (w, h, m) => new Convert565C(w, h, m));
    public static readonly PixelFormat Rgba64Linear = new PixelFormat("RGBA64L", 64, 1, RenderFlags2.Rgba | RenderFlags2.Wide, (w, h, m) => new Convert565B(w, h, m));
    public static readonly PixelFormat Bgr565 = new PixelFormat("BGR565", 16, 1, RenderFlags2.Rgb, (w, h, m) => new Bgr565Codec(w, h, m));
    public static readonly PixelFormat Luminance8 = new PixelFormat("L8", 8, 1, RenderFlags2.Gray, (w, h, m) => new Gray8Codec(w, h, m, false));
    public static readonly PixelFormat R8 = new PixelFormat("R8", 8, 1, RenderFlags2.Rgb, (w, h, m) => new Gray8Codec(w, h, m, true));
    public static readonly PixelFormat R16 = new PixelFormat("R16", 16, 1, RenderFlags2.Rgb | RenderFlags2.Wide, (w, h, m) => new Red16Codec(w, h, m));

    // The names DDS uses for the same memory layouts (blue in the lowest bits).
    public static readonly PixelFormat Bgra5551 = Argb1555;
    public static readonly PixelFormat Bgra4444 = Abgr4444;
    public static readonly PixelFormat Bgra8888 = Rgba8888;
    public static readonly PixelFormat LuminanceAlpha8 = Rg88;

    private readonly Func<int, int, SampleLevel, SampleLevel> create;
    private readonly FormatKey key;

    /// <summary>The format's name, also hashed into every encoded texel payload.</summary>
    public string Id { get; }

    /// <summary>Bits of one texel (averaged over a block for block formats).</summary>
    public int BitsPerTexel { get; }

    public int BitsPerPixel { get { return BitsPerTexel; } }

    /// <summary>Edge of the square texel block; texel buffers are padded to whole blocks.</summary>
    public int BlockSize { get; }

    /// <summary>The channels a texel holds.</summary>
    public RenderFlags2 Channels { get; }

    /// <summary>The registry entry of this format, keyed by its stored GUID.</summary>
    public FormatKey Descriptor { get { return key; } }

    private PixelFormat(string id, int bitsPerTexel, int blockSize, RenderFlags2 channels, Func<int, int, SampleLevel, SampleLevel> create)
    {
        Id = id;
        BitsPerTexel = bitsPerTexel;
        BlockSize = blockSize;
        Channels = channels;
        this.create = create;
        // FNV-1a of the id gives a GUID that stays the same from run to run, as TXB streams need.
        long hash = unchecked((long)0xCBF29CE484222325UL);
        foreach (char c in id)
            hash = unchecked((hash ^ c) * 0x100000001B3L);
        key = new FormatKey(new Guid128(0x54696E6D616E5458L, hash), this);
        FormatRegistry.Register(key);
    }

    /// <summary>Rounds a size up to whole blocks.</summary>
    public int PadToBlock(int size)
    {
        return MathUtil.CeilDiv(size, BlockSize) * BlockSize;
    }

    /// <summary>The size a texel buffer of this format really takes for a requested width or height: at least one block.</summary>
    public int ActualWidth(int size)
    {
        return PadToBlock(MathUtil.Max(1, size));
    }

    /// <summary>
    /// Creates an empty texel buffer of this format with its mipmap chain. Zero levels means the
    /// full chain down to 1x1; more levels than that are cut to the full chain.
    /// </summary>
    public SampleLevel TxlEmptyBuffer(int width, int height, int levels)
    {
        int max = RenderingUtil.ComputeLevelCount(width, height);
        if (levels <= 0 || levels > max)
            levels = max;
        SampleLevel level = null;
        // Built from the smallest level up, as each level links to the next lower one.
        for (int i = levels - 1; i >= 0; i--)
            level = create(MathUtil.Max(1, width >> i), MathUtil.Max(1, height >> i), level);
        return level;
    }

    public SampleLevel CreateImage(int width, int height, int levels)
    {
        return TxlEmptyBuffer(width, height, levels);
    }

    public SampleLevel CreateLevel(int width, int height, int levels)
    {
        return TxlEmptyBuffer(width, height, levels);
    }

    /// <summary>The format that keeps the channels of pixels with the given traits.</summary>
    public static PixelFormat FromFormat(RenderFlags2 format)
    {
        if ((format & (RenderFlags2.Wide | RenderFlags2.HighDynamicRange | RenderFlags2.FloatingPoint)) != 0)
            return Rgba64;
        if ((format & RenderFlags2.Rgb) == 0 && (format & RenderFlags2.Gray) != 0)
            return (format & RenderFlags2.Alpha) != 0 ? LuminanceAlpha8 : Luminance8;
        return Rgba8888;
    }

    public override string ToString()
    {
        return Id;
    }

    /// <summary>A format's stored GUID, as found in the registry.</summary>
    internal sealed class FormatKey
    {
        private readonly PixelFormat format;

        public Guid128 Guid { get; }

        public FormatKey(Guid128 guid, PixelFormat format)
        {
            Guid = guid;
            this.format = format;
        }

        public object GetInstance()
        {
            return format;
        }

        /// <summary>Called at module start on a format's key; reading the format's static field has already registered it.</summary>
        public void Initialize()
        {
        }
    }
}
