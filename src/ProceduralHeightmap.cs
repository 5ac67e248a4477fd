using System;

/// <summary>
/// A read-only heightmap whose channels are functions of position: each sample point x, y, z is
/// scaled and offset by the seed before the functions are evaluated there. Elevation and
/// displacement are in range units; coverage and material weights run from 0 to 1.
/// </summary>
internal sealed class ProceduralHeightmap : BaseLayer
{
    private const int Full = 1073741823;

    private readonly Raster georef;
    private readonly VerticalRange range;
    private readonly double scale;
    private readonly Vector3 seed;
    private readonly IScalarFunction coverage;
    private readonly IScalarFunction elevation;
    private readonly IScalarFunction displacement;
    private readonly IColorFunction texture;
    private readonly int[] materials;
    private readonly IScalarFunction[] weights;

    internal ProceduralHeightmap(SwitchState topology, int width, int height, Raster georef, VerticalRange range, double scale, Vector3 seed,
        IScalarFunction coverage, IScalarFunction elevation, IScalarFunction displacement, IColorFunction texture, int[] materials, IScalarFunction[] weights)
    {
        this.georef = georef;
        this.range = range;
        this.scale = scale;
        this.seed = seed;
        this.coverage = coverage;
        this.elevation = elevation;
        this.displacement = displacement;
        this.texture = texture;
        this.materials = materials;
        this.weights = weights;
        Initialize(topology, 0, width, height);
    }

    public override BufferOptions Flags
    {
        get
        {
            BufferOptions flags = BufferOptions.None;
            if (coverage != null)
                flags |= BufferOptions.Coverage;
            if (elevation != null)
                flags |= BufferOptions.Elevation;
            if (displacement != null)
                flags |= BufferOptions.Displacement;
            if (texture != null)
                flags |= BufferOptions.Texture;
            if (materials.Length > 0)
                flags |= BufferOptions.Material;
            return flags;
        }
    }

    public override Raster Georeference => georef;

    public override VerticalRange Range => range;

    public override ConfigValue ToConfig()
    {
        IBinder<IScalarFunction> functions = ScalarNodeBase.NodeRegistry;
        ConfigValue config = HeightmapFactory.Serializer.Get().ProceduralOp.GetConfig().NewInstance()
            .SetLong("width", Width)
            .SetLong("height", Topology == SwitchState.Off ? Height : 0)
            .SetLong("scale", (long)scale)
            .SetChild("seed", Converter.Descriptor.ToValue(seed))
            .SetConfigured("georef", ZoomLevelExtensions.GetFullResolutionView(this));
        if (coverage != null)
            config.SetChild("coverage", functions.ToValue(coverage));
        if (elevation != null)
            config.SetChild("elevation", functions.ToValue(elevation));
        if (displacement != null)
            config.SetChild("displacement", functions.ToValue(displacement));
        if (texture != null)
            config.SetChild("texture", ColorFunctionBase.Schema2.ToValue(texture));
        if (!range.Equals(VerticalRange.Empty))
            config.SetChild("range", VerticalRange.Descriptor.ToValue(range));
        if (materials.Length > 0)
        {
            ConfigList list = config.GetChild("material", false).NewInstance().Elements;
            for (int i = 0; i < materials.Length; i++)
            {
                ConfigValue material = list.Append().NewInstance().SetLong("material", materials[i]);
                if (weights[i] != null)
                    material.SetChild("weight", functions.ToValue(weights[i]));
            }
        }
        return config.Resolve(this);
    }

    protected override Sample SampleCell(int x, int y, int z)
    {
        double px = x * scale + seed.X;
        double py = y * scale + seed.Y;
        double pz = z * scale + seed.Z;
        int cover = coverage == null ? Full : (int)(MathUtil.Clamp(coverage.Evaluate(px, py, pz), 0d, 1d) * Full);
        long color = texture == null ? 0L : texture.Evaluate(px, py, pz);
        return new Sample(ToHeight(elevation, px, py, pz), color, Materials(px, py, pz), cover, ToHeight(displacement, px, py, pz));
    }

    /// <summary>A height in range quanta, clamped to the 30-bit sample range; 0 without a range.</summary>
    private int ToHeight(IScalarFunction function, double x, double y, double z)
    {
        if (function == null || range.Quantum == 0d)
            return 0;
        return (int)MathUtil.Clamp(function.Evaluate(x, y, z) / range.Quantum, -Full, Full);
    }

    /// <summary>The four heaviest materials at a point, packed with their weights (0 to 255).</summary>
    private long Materials(double x, double y, double z)
    {
        if (materials.Length == 0)
            return 0L;
        int[] ids = { -1, -1, -1, -1 };
        int[] w = new int[4];
        for (int i = 0; i < materials.Length; i++)
        {
            int weight = weights[i] == null ? 255 : (int)(MathUtil.Clamp(weights[i].Evaluate(x, y, z), 0d, 1d) * 255d);
            int slot = 0;
            for (int k = 1; k < 4; k++)
                if (w[k] < w[slot])
                    slot = k;
            if (weight > w[slot])
            {
                ids[slot] = materials[i];
                w[slot] = weight;
            }
        }
        return MaterialMath.SortWeights(ids[0], ids[1], ids[2], ids[3], w[0], w[1], w[2], w[3]);
    }
}
