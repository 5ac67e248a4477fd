using System;

/// <summary>
/// How a terrain texture set is laid out and blended: one weight vector per material channel plus
/// a scalar for the terrain data, and blend bits (1 first, 4 third).
/// </summary>
internal readonly struct TileOrientation : IEquatable<TileOrientation>
{
    private static readonly FloatVector4 One = new FloatVector4(1f, 1f, 1f, 1f);

    public static readonly TileOrientation Identity = new TileOrientation(0, 0f, One, One, One, One, One, One);

    public readonly int Bits;

    public readonly float TerrainData;

    public readonly FloatVector4 Albedo;

    public readonly FloatVector4 Gloss;

    public readonly FloatVector4 Normal;

    public readonly FloatVector4 Occlusion;

    public readonly FloatVector4 Opacity;

    public readonly FloatVector4 Reflectivity;

    public TileOrientation(int bits, float terrainData, FloatVector4 albedo, FloatVector4 gloss, FloatVector4 normal, FloatVector4 occlusion, FloatVector4 opacity, FloatVector4 reflectivity)
    {
        Bits = bits;
        TerrainData = terrainData;
        Albedo = albedo;
        Gloss = gloss;
        Normal = normal;
        Occlusion = occlusion;
        Opacity = opacity;
        Reflectivity = reflectivity;
    }

    public bool IsFirstSet => (Bits & 1) != 0;

    public bool IsThirdSet => (Bits & 4) != 0;

    /// <summary>
    /// Writes the terrain data scalar and the six channel vectors to their table slots.
    /// </summary>
    public void WriteTo(ITableSource table, int dataSlot, int albedoSlot, int glossSlot, int normalSlot, int occlusionSlot, int opacitySlot, int reflectivitySlot)
    {
        table.SetFloat(dataSlot, 0, TerrainData);
        table.SetVector4(albedoSlot, 0, Albedo);
        table.SetVector4(glossSlot, 0, Gloss);
        table.SetVector4(normalSlot, 0, Normal);
        table.SetVector4(occlusionSlot, 0, Occlusion);
        table.SetVector4(opacitySlot, 0, Opacity);
        table.SetVector4(reflectivitySlot, 0, Reflectivity);
    }

    public bool Equals(TileOrientation other)
    {
        return Bits == other.Bits && TerrainData.Equals(other.TerrainData) && Albedo.Equals(other.Albedo) && Gloss.Equals(other.Gloss)
            && Normal.Equals(other.Normal) && Occlusion.Equals(other.Occlusion) && Opacity.Equals(other.Opacity) && Reflectivity.Equals(other.Reflectivity);
    }

    public override bool Equals(object obj) => obj is TileOrientation other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Bits, TerrainData, Albedo, Gloss, Normal, Occlusion, Opacity, Reflectivity);
}
