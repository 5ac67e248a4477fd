using System;

/// <summary>
/// A read-only layer of biomes. At each sample point (scaled and offset) the primary, secondary
/// and tertiary fields are evaluated, optionally adjusted by the modifier, and each biome's
/// function is evaluated at that field point to weigh the biome there. The heaviest biomes, at
/// most detail of them (1 to 4), become the sample's materials; the primary field also gives the
/// elevation when a vertical range is set.
/// </summary>
internal sealed class BiomeMap : BaseLayer
{
    private const int Full = 1073741823;

    private readonly int detail;
    private readonly Raster georef;
    private readonly VerticalRange range;
    private readonly double scale;
    private readonly Vector3 offset;
    private readonly IScalarFunction primary;
    private readonly IScalarFunction secondary;
    private readonly IScalarFunction tertiary;
    private readonly FieldModifier modifier;
    private readonly MapEntry<int, IScalarFunction>[] biomes;

    internal BiomeMap(SwitchState topology, int size, int detail, Raster georef, VerticalRange range, double scale, Vector3 offset,
        IScalarFunction primary, IScalarFunction secondary, IScalarFunction tertiary, FieldModifier modifier, MapEntry<int, IScalarFunction>[] biomes)
    {
        this.detail = MathUtil.Clamp(detail, 1, 4);
        this.georef = georef;
        this.range = range;
        this.scale = scale;
        this.offset = offset;
        this.primary = primary;
        this.secondary = secondary;
        this.tertiary = tertiary;
        this.modifier = modifier;
        this.biomes = biomes ?? new MapEntry<int, IScalarFunction>[0];
        Initialize(topology, size, size, size);
    }

    private bool HasElevation => primary != null && range.Quantum != 0d;

    public override BufferOptions Flags => BufferOptions.Material | (HasElevation ? BufferOptions.Elevation : BufferOptions.None);

    public override Raster Georeference => georef;

    public override VerticalRange Range => range;

    /// <summary>Biome maps are built in code and have no configuration schema.</summary>
    public override ConfigValue ToConfig()
    {
        return ConfigValue.EmptyValue;
    }

    protected override Sample SampleCell(int x, int y, int z)
    {
        double px = x * scale + offset.X;
        double py = y * scale + offset.Y;
        double pz = z * scale + offset.Z;
        Vector3 fields = new Vector3(Field(primary, px, py, pz), Field(secondary, px, py, pz), Field(tertiary, px, py, pz));
        if (modifier != null)
            fields = modifier(px, py, pz, fields);
        int elevation = HasElevation ? (int)MathUtil.Clamp(fields.X / range.Quantum, -Full, Full) : 0;
        return new Sample(elevation, 0L, Materials(fields));
    }

    private static double Field(IScalarFunction function, double x, double y, double z)
    {
        return function == null ? 0d : function.Evaluate(x, y, z);
    }

    /// <summary>The heaviest biomes at the field point, packed with their weights (0 to 255).</summary>
    private long Materials(Vector3 fields)
    {
        int[] ids = { -1, -1, -1, -1 };
        int[] w = new int[4];
        for (int i = 0; i < biomes.Length; i++)
        {
            IScalarFunction function = biomes[i].Value;
            int weight = function == null ? 255 : (int)(MathUtil.Clamp(function.Evaluate(fields.X, fields.Y, fields.Z), 0d, 1d) * 255d);
            int slot = 0;
            for (int k = 1; k < detail; k++)
                if (w[k] < w[slot])
                    slot = k;
            if (weight > w[slot])
            {
                ids[slot] = biomes[i].Key;
                w[slot] = weight;
            }
        }
        return MaterialMath.SortWeights(ids[0], ids[1], ids[2], ids[3], w[0], w[1], w[2], w[3]);
    }
}
