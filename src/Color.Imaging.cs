using System;

/// <summary>sRGB transfer of 16-bit channels, and the sine table of the colour distance.</summary>
internal partial struct Color
{
    private static readonly int[] ToLinearTable = BuildTable(true);
    private static readonly int[] ToGammaTable = BuildTable(false);

    /// <summary>Sine of i/1536 of a turn scaled to 32767; 1921 entries so that i + 384 reads the cosine of every hue index 0..1536.</summary>
    public static readonly int[] SineTable = BuildSine();

    private static int[] BuildTable(bool toLinear)
    {
        int[] table = new int[65536];
        for (int i = 0; i < 65536; i++)
        {
            double v = i / 65535.0;
            if (toLinear)
                v = v <= 0.04045 ? v / 12.92 : Math.Pow((v + 0.055) / 1.055, 2.4);
            else
                v = v <= 0.0031308 ? v * 12.92 : 1.055 * Math.Pow(v, 1.0 / 2.4) - 0.055;
            table[i] = (int)(v * 65535.0 + 0.5);
        }
        return table;
    }

    private static int[] BuildSine()
    {
        int[] table = new int[1921];
        for (int i = 0; i < table.Length; i++)
            table[i] = (int)Math.Round(32767.0 * Math.Sin(i * Math.PI / 768.0));
        return table;
    }

    private static int Clamp16(int value) => value < 0 ? 0 : value > 65535 ? 65535 : value;

    /// <summary>A 16-bit sRGB channel as a 16-bit linear one.</summary>
    public static int GammaToLinear(int value) => ToLinearTable[Clamp16(value)];

    /// <summary>A 16-bit linear channel as a 16-bit sRGB one.</summary>
    public static int LinearToGamma(int value) => ToGammaTable[Clamp16(value)];

    public static int ToLinear(int value) => GammaToLinear(value);

    public static int ToGamma(int value) => LinearToGamma(value);

    /// <summary>
    /// The texel value of a stored channel in an sRGB texture: BlockCompressorBase fits sRGB blocks
    /// on these values, and PackedColor.ToGamma turns decoded texels back into stored channels.
    /// </summary>
    public static int SrgbToLinear(int value) => LinearToGamma(value);
}
