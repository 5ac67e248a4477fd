using System;

/// <summary>
/// One row of image pixels: four ints a pixel (red, green, blue, alpha), each a 24-bit channel
/// (0..16777215, alpha 16777215 is opaque); a negative channel marks a void pixel.
/// </summary>
internal sealed class AudioChunk
{
    public const int MaxChannel = 16777215;

    /// <summary>The licensed value table; filled when the terrain module starts, dropped at shutdown.</summary>
    internal static int[] UnlockedValues;

    public readonly int[] Values;

    public readonly int Width;

    public readonly RenderFlags2 Flags;

    /// <summary>How the channels map to the values of the image the row comes from.</summary>
    public ColorMapping Mapping = ColorMapping.Identity;

    public AudioChunk(int width, RenderFlags2 flags = RenderFlags2.None)
    {
        Width = width;
        Flags = flags;
        Values = new int[width * 4];
    }

    /// <summary>A row as wide as the given image, with its traits and mapping.</summary>
    public static AudioChunk Create([Borrowed] IMeasurement image)
    {
        AudioChunk chunk = new AudioChunk(image.Count, image.Render);
        chunk.Mapping = image.Mode;
        return chunk;
    }

    public int[] Data => Values;
    public int[] Pixels => Values;
    public int Length => Width;
    public int Count => Width;

    /// <summary>24-bit channel to 16-bit.</summary>
    private static int To16(int value) => (int)((value * 257L + 32896L) / 65793L);

    /// <summary>16-bit channel to 24-bit.</summary>
    private static int To24(int value) => (int)((value * 65793L + 128L) / 257L);

    public bool IsEmpty(int index) => Values[index << 2] < 0;

    /// <summary>Void, or fully transparent.</summary>
    public bool IsTransparent(int index) => IsEmpty(index) || Values[(index << 2) | 3] <= 0;

    /// <summary>Marks a pixel void.</summary>
    public void Clear(int index)
    {
        int i = index << 2;
        Values[i] = Values[i + 1] = Values[i + 2] = Values[i + 3] = -1;
    }

    public void SetVoid(int index) => Clear(index);
    public void ClearPixel(int index) => Clear(index);
    public void SetTransparent(int index) => Clear(index);

    public void SetPixel(int index, int red, int green, int blue, int alpha)
    {
        int i = index << 2;
        Values[i] = red;
        Values[i + 1] = green;
        Values[i + 2] = blue;
        Values[i + 3] = alpha;
    }

    public void SetPixel(int index, int gray, int alpha) => SetPixel(index, gray, gray, gray, alpha);
    public void SetValue(int index, int value, int alpha = MaxChannel) => SetPixel(index, value, value, value, alpha);
    public void SetGray(int index, int value, int alpha) => SetPixel(index, value, value, value, alpha);
    public void SetColor(int index, int gray, int alpha) => SetPixel(index, gray, gray, gray, alpha);

    /// <summary>Sets a pixel from 8-bit sRGB colour and linear 8-bit alpha.</summary>
    public void SetSrgbBytes(int index, int red, int green, int blue, int alpha) => SetSample(index, PackedColor.FromBytes(red, green, blue, alpha));
    public void SetSrgbBytes(int index, int gray, int alpha) => SetSrgbBytes(index, gray, gray, gray, alpha);

    /// <summary>Sets a pixel from a packed colour (16 bits a channel, linear).</summary>
    public void SetSample(int index, long color) => SetPixel(index, To24(PackedColor.GetRed16(color)), To24(PackedColor.GetGreen16(color)), To24(PackedColor.GetBlue16(color)), To24(PackedColor.GetAlpha16(color)));
    public void SetColor(int index, long color) => SetSample(index, color);
    public void Set(int index, long color) => SetSample(index, color);

    /// <summary>The packed colour of a pixel, or <paramref name="empty"/> for a void pixel.</summary>
    public long GetSample(int index, long empty)
    {
        if (IsEmpty(index))
            return empty;
        int i = index << 2;
        return PackedColor.FromChannels(To16(Values[i]), To16(Values[i + 1]), To16(Values[i + 2]), To16(Values[i + 3]));
    }

    public long GetPixel(int index, long empty) => GetSample(index, empty);
    public long GetColor(int index, long empty) => GetSample(index, empty);

    public int GetRed(int index) => Values[index << 2];
    public int GetGreen(int index) => Values[(index << 2) | 1];
    public int GetBlue(int index) => Values[(index << 2) | 2];
    public int GetAlpha(int index) => Values[(index << 2) | 3];

    /// <summary>The first channel, which holds the value of a gray or scalar image; negative when void.</summary>
    public int GetValue(int index) => Values[index << 2];

    /// <summary>One channel: X to W by position, Red to Alpha by colour.</summary>
    public int GetValue(int index, Channel channel) => Values[(index << 2) + (channel >= Channel.Alpha ? Channel.Red - channel : (int)channel)];

    /// <summary>Luminance of red, green and blue (Rec. 709 weights); -1 for a void pixel.</summary>
    public int GetIntensity(int index)
    {
        if (IsEmpty(index))
            return -1;
        int i = index << 2;
        return (int)((Values[i] * 2126L + Values[i + 1] * 7152L + Values[i + 2] * 722L + 5000L) / 10000L);
    }

    public int GetGray(int index) => GetIntensity(index);
    public int GetColor(int index) => GetIntensity(index);

    /// <summary>One channel (Intensity for red, green and blue together); -1 for a void pixel.</summary>
    public int GetChannel(int index, ElementKind channel)
    {
        if (IsEmpty(index))
            return -1;
        if (channel < ElementKind.Red || channel > ElementKind.Alpha)
            return GetIntensity(index);
        return Values[(index << 2) + (int)channel - 1];
    }

    public void SetChannel(int index, ElementKind channel, int value)
    {
        int i = index << 2;
        if (channel < ElementKind.Red || channel > ElementKind.Alpha)
            Values[i] = Values[i + 1] = Values[i + 2] = value;
        else
            Values[i + (int)channel - 1] = value;
    }

    /// <summary>Linear 16-bit channels.</summary>
    public int RedValue(int index) => To16(Values[index << 2]);
    public int GreenValue(int index) => To16(Values[(index << 2) | 1]);
    public int BlueValue(int index) => To16(Values[(index << 2) | 2]);

    /// <summary>8-bit sRGB channels and linear 8-bit alpha.</summary>
    public int Red8(int index) => PackedColor.GetRed8(GetSample(index, 0L));
    public int Green8(int index) => PackedColor.GetGreen8(GetSample(index, 0L));
    public int Blue8(int index) => PackedColor.GetBlue8(GetSample(index, 0L));
    public int Alpha8(int index) => (int)((Values[(index << 2) | 3] * 255L + 8388607L) / MaxChannel);

    /// <summary>The 16-bit HSV value (brightness) of a pixel.</summary>
    public int GetHsvValue(int index) => (int)(PackedColor.ToHsv(GetSample(index, 0L)) & 0xFFFFL);

    /// <summary>Copies <paramref name="count"/> pixels to <paramref name="target"/>.</summary>
    public void CopyTo(int index, AudioChunk target, int targetIndex, int count)
    {
        Array.Copy(Values, index << 2, target.Values, targetIndex << 2, count << 2);
    }

    /// <summary>
    /// Coverage of the pixels from <paramref name="start"/> to <paramref name="end"/> (the row's end
    /// when negative): -1 when none is opaque, 1 when all are, 0 when some are.
    /// </summary>
    public int Scan(long start, long end)
    {
        int last = end < 0 || end > Width ? Width : (int)end;
        int opaque = 0;
        int count = 0;
        for (int i = (int)start; i < last; i++, count++)
        {
            if (!IsTransparent(i))
                opaque++;
        }
        return opaque == 0 ? -1 : opaque == count ? 1 : 0;
    }
}
