internal partial struct Color
{
    /// <summary>All channels zero, alpha included: no colour set.</summary>
    public static readonly Color Empty = default(Color);

    public static readonly Color Zero = default(Color);

    public float Alpha => A;

    /// <summary>True when a colour channel is brighter than 1.</summary>
    public bool IsHdr => R > 1f || G > 1f || B > 1f;

    /// <summary>True when a channel, alpha included, lies outside [0, 1].</summary>
    public bool IsExtended => IsHdr || R < 0f || G < 0f || B < 0f || A < 0f || A > 1f;

    /// <summary>The colour with every channel clamped to [0, 1].</summary>
    public Color Saturate() => new Color(Clamp(R), Clamp(G), Clamp(B), Clamp(A));

    /// <summary>The packed value (16 bits a channel, alpha highest) that CmhModelReader reads back with <see cref="FromPacked"/>.</summary>
    public long ToArgb() => ToPacked();

    private static float Clamp(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
}
