/// <summary>
/// Holds the fixed map settings given to the internal constructor, plus optional functions, biome
/// entries and a modifier set through chainable With methods. Each With method stores its argument
/// and returns the same builder. Build passes all of it to a new BiomeMap. The builder keeps its
/// fields afterwards, so a second Build reuses them.
/// </summary>
sealed class BiomeMapBuilder
{
    public BiomeMapBuilder WithPrimary(IScalarFunction function)
    {
        this.primary = function;
        return this;
    }

    public BiomeMapBuilder WithSecondary(IScalarFunction function)
    {
        this.secondary = function;
        return this;
    }

    public BiomeMapBuilder WithTertiary(IScalarFunction function)
    {
        this.tertiary = function;
        return this;
    }

    public BiomeMapBuilder WithBiome(int id, IScalarFunction function)
    {
        // The biome table is created on the first WithBiome call only, with an initial size of 12.
        // Until then it stays null.
        if (this.biomes == null) this.biomes = new ConfigHashMap<int, IScalarFunction>(ArrayUtil.IntHash, ArrayUtil.IntEquals, 12);
        // Adding the same id again calls SetValue a second time for that id.
        this.biomes.SetValue(id, function);
        return this;
    }

    public BiomeMapBuilder WithModifier(FieldModifier modifier)
    {
        this.modifier = modifier;
        return this;
    }

    [Factory]
    [Configure]
    public ILayerCanvas Build()
    {
        // If WithBiome was never called, the entries handed to BiomeMap are null, not an empty
        // array.
        MapEntry<int, IScalarFunction>[] entries = this.biomes == null ? null : this.biomes.ToArray();
        return new BiomeMap(this.state, this.size, this.detail, this.raster, this.verticalRange,
        this.scale, this.offset, this.primary, this.secondary, this.tertiary, this.modifier, entries);
    }

    readonly Raster raster;
    readonly int detail;
    readonly VerticalRange verticalRange;
    readonly double scale;
    readonly Vector3 offset;
    readonly SwitchState state;
    readonly int size;
    /// <summary>
    /// The three functions and the modifier stay null unless their With method was called.
    /// </summary>
    IScalarFunction primary, secondary, tertiary;
    IDictionaryBase<int, IScalarFunction> biomes;
    FieldModifier modifier;

    internal BiomeMapBuilder(int size, int detail, SwitchState state, VerticalRange verticalRange, Raster raster, double scale, Vector3 offset)
    {
        this.size = size;
        this.detail = detail;
        this.state = state;
        this.verticalRange = verticalRange;
        this.raster = raster;
        this.scale = scale;
        this.offset = offset;
    }
}
