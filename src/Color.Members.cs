using System;

internal partial struct Color
{
    /// <summary>Builds the colour tables (sine and gamma) ahead of use.</summary>
    public static void Initialize()
    {
        GammaToLinear(0);
        _ = SineTable.Length;
    }

    public float Red => R;

    public float Green => G;

    public float Blue => B;

    /// <summary>The packed value <see cref="FromPacked"/> reads: 16 bits per channel, alpha highest, then red, green, blue.</summary>
    public long ToPacked()
    {
        return (long)Channel(A) << 48 | (long)Channel(R) << 32 | (long)Channel(G) << 16 | (long)Channel(B);
    }

    /// <summary>The colour as a config colour value.</summary>
    public ConfigValue ToConfig()
    {
        return PackedColor.BaseColors.ToValue(ToPacked());
    }

    private static int Channel(float value)
    {
        return (int)(Math.Clamp(value, 0f, 1f) * 65535f + 0.5f);
    }
}
