using System;
using System.Collections.Generic;

/// <summary>
/// Collects the functions of a procedural heightmap: coverage, elevation, displacement, texture
/// and weighted materials. Functions left unset give no layer.
/// </summary>
internal sealed class ProceduralBuilder
{
    private readonly SwitchState topology;
    private readonly int width;
    private readonly int height;
    private readonly Raster georef;
    private readonly VerticalRange range;
    private readonly double scale;
    private readonly Vector3 seed;
    private IScalarFunction coverage;
    private IScalarFunction elevation;
    private IScalarFunction displacement;
    private IColorFunction texture;
    private readonly List<int> materials = new List<int>();
    private readonly List<IScalarFunction> weights = new List<IScalarFunction>();

    internal ProceduralBuilder(SwitchState topology, int width, int height, Raster georef, VerticalRange range, double scale, Vector3 seed)
    {
        this.topology = topology;
        this.width = width;
        this.height = height;
        this.georef = georef;
        this.range = range;
        this.scale = scale;
        this.seed = seed;
    }

    public void SetCoverage(IScalarFunction function) => coverage = function;

    public void SetElevation(IScalarFunction function) => elevation = function;

    public void SetDisplacement(IScalarFunction function) => displacement = function;

    public void SetTexture(IColorFunction function) => texture = function;

    /// <summary>Adds a material; a null weight gives it full weight everywhere.</summary>
    public void AddMaterial(int material, IScalarFunction weight)
    {
        materials.Add(material);
        weights.Add(weight);
    }

    public ILayerCanvas Build()
    {
        return new ProceduralHeightmap(topology, width, height, georef, range, scale, seed, coverage, elevation, displacement, texture, materials.ToArray(), weights.ToArray());
    }
}
