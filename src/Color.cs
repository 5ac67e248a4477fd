using System;

/// <summary>A linear RGBA colour of floats.</summary>
internal partial struct Color : IEquatable<Color>
{
    public static readonly Color Black = new Color(0f, 0f, 0f, 1f);
    public static readonly Color White = new Color(1f, 1f, 1f, 1f);

    public float R;
    public float G;
    public float B;
    public float A;

    public Color(float r, float g, float b, float a)
    {
        R = r;
        G = g;
        B = b;
        A = a;
    }

    /// <summary>The colour of a packed value: 16 bits per channel, alpha highest, then red, green, blue.</summary>
    public static Color FromPacked(long packed)
    {
        const float scale = 1f / 65535f;
        return new Color(((packed >> 32) & 0xFFFF) * scale, ((packed >> 16) & 0xFFFF) * scale, (packed & 0xFFFF) * scale, ((packed >> 48) & 0xFFFF) * scale);
    }

    public bool Equals(Color other) => R.Equals(other.R) && G.Equals(other.G) && B.Equals(other.B) && A.Equals(other.A);
    public override bool Equals(object obj) => obj is Color c && Equals(c);
    public override int GetHashCode() => HashCode.Combine(R, G, B, A);
}
