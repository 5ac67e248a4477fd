/*
 * Builds and runs a tree of pixel transforms that fill a ColorBuffer from the layers of a
 * RenderTarget. The public Update forwards to each node's Evaluate. Most nodes first let their
 * source fill the buffer and then rewrite its pixels row by row, indexing each row through
 * buffer.Offset and the canvas or raster Offset. Each node reports through Flags which canvas
 * layers it reads, and through ToConfig a configuration value. PixelSchema defines the matching
 * config types, and its Deserialize turns such a value back into nodes by calling the same factory
 * methods. Lighting is added through Select and SelectFrom, which gather ambient and directional
 * lights in a single LitNode.
 */
using System;

/// <summary>
/// A step in a pixel transform chain.
/// </summary>
/// <remarks>
/// A transform has one or more sources. Reading pixels from a transform has the
/// effect of requesting the source(s), transforming the results in whatever manner
/// the transform implements, and returning the result to the caller.
/// </remarks>
abstract partial class PixelNodeBase: ISelector, ISelectorSource, IOptioned, IFactory
{
    /// <summary>
    /// The shared PixelSchema instance, whose Deserialize rebuilds nodes from config values.
    /// </summary>
    public static IBinder<ISelector> Catalog => PixelSchema.Instance.GetInstance();
    /// <summary>
    /// Image, Edge and Ramp all build a RampNode and differ only in the layer passed to it:
    /// Coverage, Displacement or Elevation.
    /// </summary>
    [Factory]
    public static ISelector Image(INumber ramp = null, bool adjust = false) =>
        new RampNode(BufferOptions.Coverage, ramp, adjust);
    [Factory]
    public static ISelector Preview(ILayerCanvas canvas, bool shade = true, BufferOptions options = BufferOptions.All)
    {
        // Only options the canvas has count. The first one present among Texture, Material,
        // Elevation and Displacement picks the base node, and a canvas with none of them gets a
        // uniform color.
        BufferOptions flags = canvas.Options & options;
        VerticalRange range = CellInfoFactory.FromCanvas(canvas);
        ISelector node;
        if ((flags & BufferOptions.Texture) != 0)
        {
            node = PixelNodeBase.TextureMap();
        }
        else if ((flags & BufferOptions.Material) != 0)
        {
            node = PixelNodeBase.Material(MaterialPalette.CreateDefault());
        }
        else if ((flags & BufferOptions.Elevation) != 0)
        {
            node = PixelNodeBase.Ramp(ColorRamp.FromViewport(range, null), false);
        }
        else if ((flags & BufferOptions.Displacement) != 0)
        {
            // The displacement ramp is symmetric around zero, with stops at -Span, 0 and +Span, so
            // displacements of either sign move away from the middle gray toward one of the two
            // end colors.
            ColorRamp ramp = new ColorRamp();
            ramp.Append(-range.Span, PackedColor.FromBytes(255, 96, 32, 255));
            ramp.Append(0.0, PackedColor.FromBytes(96, 96, 96, 255));
            ramp.Append(range.Span, PackedColor.FromBytes(96, 255, 32, 255));
            node = PixelNodeBase.Ramp(ramp, false);
        }
        else
        {
            node = PixelNodeBase.Solid(-1L);
        }
        // Shading is added only when a height layer exists to derive normals from. The first
        // Select wraps the node in a LitNode with a dark ambient term, and the two SelectFrom
        // calls add a bright light along (1, 1, -3) and a dim one along the opposite horizontal
        // direction to that same LitNode.
        if (shade && (flags & (BufferOptions.Elevation | BufferOptions.Displacement)) != 0)
        {
            node = node.Select(PackedColor.FromBytes(55, 55, 55, 255));
            node = node.SelectFrom(new Vector32(1f, 1f, -3f), PackedColor.FromBytes(235, 235, 235, 255));
            node = node.SelectFrom(new Vector32(-1f, -1f, -3f), PackedColor.FromBytes(15, 15, 20, 255));
        }
        return BrushOperatorExtensions.Wrap(node);
    }
    [Factory]
    public static ISelector Edge(INumber ramp = null, bool adjust = false) =>
        new RampNode(BufferOptions.Displacement, ramp, adjust);
    [Factory]
    public static ISelector Ramp(INumber ramp = null, bool adjust = false) =>
        new RampNode(BufferOptions.Elevation, ramp, adjust);
    [Factory]
    public static ISelector Material(MaterialPalette palette) =>
        new MaterialNode(palette);
    [Factory]
    public static ISelector Channels(int red = 0, int green = 1, int blue = 2, int alpha = 3) =>
        new MaterialNode(new IntVector4(red, green, blue, alpha));
    [Factory]
    public static ISelector Stretch(bool stretch = false) =>
        new NormalsNode(stretch);
    [Factory]
    public static ISelector Padding(int pad = 0, int range = 0) =>
        new OcclusionNode(pad, range);
    [Factory]
    public static ISelector Gradient(INumber ramp = null) =>
        new SlopesNode(ramp);
    [Factory]
    public static ISelector TextureMap(MaterialPalette palette = null) =>
        new TextureNode(palette);
    [Factory]
    public static ISelector Solid(long color = -1L) =>
        new UniformNode(color);
    /// <summary>
    /// Update is the public entry point; subclasses implement Evaluate, which writes the target's
    /// width by height pixels into buffer.
    /// </summary>
    public void Update(RenderTarget target, ColorBuffer buffer) =>
        this.Evaluate(target, buffer);
    protected abstract void Evaluate(RenderTarget target, ColorBuffer buffer);
    protected PixelNodeBase() { }
    public abstract ConfigValue ToConfig();
    /// <summary>
    /// Flags tells callers which canvas layers a node reads; nodes that wrap a source add their own
    /// needs to the source's Options.
    /// </summary>
    public abstract BufferOptions Flags { get; }
    public abstract int Extent { get; }
    /// <summary>
    /// The base versions wrap this node in a new LitNode. LitNode overrides both to add to itself,
    /// so chained calls build one lighting node instead of nested ones.
    /// </summary>
    public virtual ISelector Select(long color) =>
        new LitNode(this).Select(color);
    public virtual ISelector SelectFrom(Vector32 direction, long color) =>
        new LitNode(this).SelectFrom(direction, color);
}
/// <summary>
/// A brightness and saturation adjustment transform.
/// </summary>
sealed class AdjustNode: PixelNodeBase
{
    public override ConfigValue ToConfig() =>
        PixelSchema.Instance.GetInstance().AdjustSchema.Prototype().NewInstance()
            .SetConfigured("source", this.source)
            .SetLong("brightness", this.brightness)
            .SetLong("saturation", this.saturation)
            .SetBool("slope", this.slope)
            .Resolve(this);
    public override BufferOptions Flags
    {
        get
        {
            // Slope-based adjustment reads edge angles computed from elevation, so it adds
            // Elevation to the source's needs.
            BufferOptions flags = this.source.Options;
            if (this.slope) { flags |= BufferOptions.Elevation; }
            return flags;
        }
    }
    public override int Extent => this.source.Index;
    /// <summary>Color brightness adjustment. -1000 -> 1000.</summary>
    private readonly int brightness;
    /// <summary>Color saturation adjustment. -1000 -> 1000.</summary>
    private readonly int saturation;
    /// <summary>Apply adjustment based on the intensity of surface slopes.</summary>
    private readonly bool slope;
    private readonly ISelector source;
    protected override void Evaluate(RenderTarget target, ColorBuffer buffer)
    {
        // The source fills the buffer first; this node only rewrites the colors already there.
        this.source.Update(target, buffer);
        HeightmapRegion canvas = target.Canvas;
        long[] samples;
        float[] slopes;
        int height;
        int width = target.Width;
        height = target.Height;
        samples = buffer.Samples;
        if (this.slope)
        {
            // With slope on, the amounts vary per pixel and come from the edge-angle raster
            // (target.Normals). It holds one float per pixel and is indexed by the canvas offset,
            // not the buffer offset.
            slopes = target.Normals.Samples;
        }
        else
        {
            slopes = null;
        }
        for (int row = 0; row < height; row++)
        {
            int index = buffer.Offset(row);
            if (slopes == null)
            {
                for (int col = 0; col < width; col++)
                {
                    samples[index] = PackedColor.AdjustChannels(samples[index], this.brightness, this.saturation);
                    index++;
                }
            }
            else
            {
                int slopeIndex = canvas.Offset(row);
                for (int col = 0; col < width; col++)
                {
                    float value = slopes[slopeIndex];
                    // Each amount is scaled by the angle over 90 and clamped to ±1000. For
                    // example, angle 45 with brightness 500 gives 45 * 500 / 90 = 250, and angle
                    // 90 with brightness 1500 gives 1500, which clamps to 1000.
                    samples[index] = PackedColor.AdjustChannels(
                        samples[index],
                        (int) MathUtil.Clamp(value * this.brightness / 90f, -1000f, 1000f),
                        (int) MathUtil.Clamp(value * this.saturation / 90f, -1000f, 1000f));
                    index++;
                    slopeIndex++;
                }
            }
        }
    }
    internal AdjustNode(ISelector source, int brightness, int saturation, bool slope)
    {
        this.source = source;
        // Without slope the stored values are applied directly, so they are clamped here. With
        // slope they act as factors and are clamped only after per-pixel scaling.
        this.brightness = slope ? brightness : MathUtil.Clamp(brightness, -1000, 1000);
        this.saturation = slope ? saturation : MathUtil.Clamp(saturation, -1000, 1000);
        this.slope = slope;
    }
}
sealed class CombineNode: PixelNodeBase
{
    public override ConfigValue ToConfig() =>
        PixelSchema.Instance.GetInstance().CombineSchema.Prototype().NewInstance()
            .SetConfigured("first", this.first)
            .SetConfigured("second", this.second)
            .SetChild("op", PackedColor.ColorOperations.ToValue(this.op))
            .Resolve(this);
    /// <summary>
    /// Needs the union of both sources' layers.
    /// </summary>
    public override BufferOptions Flags => this.first.Options | this.second.Options;
    public override int Extent => MathUtil.Max(this.first.Index, this.second.Index);
    protected override void Evaluate(RenderTarget target, ColorBuffer buffer)
    {
        ColorBuffer temp;
        // first renders into a new temporary buffer of the target size, while second writes
        // straight into buffer and overwrites whatever it held; Composite then merges the two into
        // buffer using op.
        this.first.Update(target, temp = ColorBuffer.Create(target.Width, target.Height));
        this.second.Update(target, buffer);
        buffer.Composite(temp, buffer, this.op, 0, 0, 0, 0, 0, 0, -1, -1);
        temp.MarkDirty();
    }
    internal CombineNode(ISelector first, ISelector second, ColorOperation op)
    {
        this.first = first;
        this.second = second;
        this.op = op;
    }
    private readonly ColorOperation op;
    private readonly ISelector first;
    private readonly ISelector second;
}
sealed class PixelSchema:
    ConfiguratorObject<ISelector>
{
    public override ConfigType Schema => this.baseSchema;
    /// <summary>
    /// Dispatches on the exact ClassType instance of value, so only types built in this constructor
    /// match and anything else goes to the base class. Each branch reads the fields its schema
    /// defines and calls the same factory the node is normally built with.
    /// </summary>
    protected override ISelector Deserialize(ConfigValue value)
    {
        ConfigType type = value.ValueType;
        if (ReferenceEquals(type, this.AdjustSchema))
        {
            ISelector source = this.ReadField(value, "source");
            int brightness = value.GetInt("brightness");
            int saturation = value.GetInt("saturation");
            bool slope = value.GetBool("slope");
            return BrushOperatorExtensions.Translate(source, brightness, saturation, slope);
        }
        else if (ReferenceEquals(type, this.AmbientSchema))
        {
            // Ambient and Directional configs rebuild lighting by calling Select or SelectFrom on
            // their deserialized source. Because LitNode.ToConfig nests the ambient innermost and
            // the lights outward in insertion order, the inner levels are read first, and
            // replaying them restores the same ambient and light list on one LitNode.
            ISelector source = this.ReadField(value, "source");
            long color = PackedColor.BaseColors.ReadField(value, "color");
            return source.Select(color);
        }
        else if (ReferenceEquals(type, this.CombineSchema))
        {
            ISelector first = this.ReadField(value, "first");
            ISelector second = this.ReadField(value, "second");
            ColorOperation op = PackedColor.ColorOperations.ReadField(value, "op");
            return BrushOperatorExtensions.Blend(first, second, op);
        }
        else if (ReferenceEquals(type, this.ContourSchema))
        {
            ISelector source = this.ReadField(value, "source");
            Priority3 contourValue = ContourRange.EnumDescriptor.ReadField(value, "value");
            ContourRange range = ContourRange.Descriptor.ReadField(value, "range");
            int strength;
            long colorLine, colorFill;
            colorFill = PackedColor.BaseColors.ReadField(value, "colorFill");
            strength = value.GetInt("strength");
            colorLine = PackedColor.BaseColors.ReadField(value, "colorLine");
            int material = value.GetInt("material");
            return BrushOperatorExtensions.Contour(source, contourValue, range, colorFill, colorLine, strength, material);
        }
        else if (ReferenceEquals(type, this.CoverageSchema))
        {
            INumber ramp = ColorRamp.Descriptor.ReadField(value, "ramp");
            bool adjust = value.GetBool("adjust");
            // Coverage, Displacement and Elevation configs share the ramp and adjust fields and
            // map to Image, Edge and Ramp respectively.
            return PixelNodeBase.Image(ramp, adjust);
        }
        else if (ReferenceEquals(type, this.DirectionalSchema))
        {
            ISelector source = this.ReadField(value, "source");
            Vector32 direction;
            long color = PackedColor.BaseColors.ReadField(value, "color");
            direction = Converter.ToVector32(Converter.VectorDescriptor.ReadField(value, "vector"));
            return source.SelectFrom(direction, color);
        }
        else if (ReferenceEquals(type, this.DisplacementSchema))
        {
            INumber ramp = ColorRamp.Descriptor.ReadField(value, "ramp");
            bool adjust = value.GetBool("adjust");
            return PixelNodeBase.Edge(ramp, adjust);
        }
        else if (ReferenceEquals(type, this.ElevationSchema))
        {
            INumber ramp = ColorRamp.Descriptor.ReadField(value, "ramp");
            bool adjust = value.GetBool("adjust");
            return PixelNodeBase.Ramp(ramp, adjust);
        }
        else if (ReferenceEquals(type, this.MaterialSchema))
        {
            int red = value.GetInt("red");
            int green = value.GetInt("green");
            int blue = value.GetInt("blue");
            int alpha = value.GetInt("alpha");
            return PixelNodeBase.Channels(red, green, blue, alpha);
        }
        else if (ReferenceEquals(type, this.MaterialKeysSchema))
        {
            return PixelNodeBase.Material(MaterialPalette.Descriptor.ReadField(value, "material"));
        }
        else if (ReferenceEquals(type, this.ModulateSchema))
        {
            return BrushOperatorExtensions.Wrap(this.ReadField(value, "source"));
        }
        else if (ReferenceEquals(type, this.NormalsSchema))
        {
            return PixelNodeBase.Stretch(value.GetBool("stretch"));
        }
        else if (ReferenceEquals(type, this.OcclusionSchema))
        {
            int pad = value.GetInt("pad");
            int range = value.GetInt("range");
            return PixelNodeBase.Padding(pad, range);
        }
        else if (ReferenceEquals(type, this.ShadeSchema))
        {
            ISelector source = this.ReadField(value, "source");
            long colorFrom, colorTo;
            double elevationFrom, elevationTo, falloff, power;
            colorFrom = PackedColor.BaseColors.ReadField(value, "colorFrom");
            colorTo = PackedColor.BaseColors.ReadField(value, "colorTo");
            elevationFrom = value.GetNumber("elevationFrom");
            elevationTo = value.GetNumber("elevationTo");
            falloff = value.GetNumber("falloff");
            power = value.GetNumber("power");
            return BrushOperatorExtensions.Shade(source, colorFrom, colorTo, elevationFrom, elevationTo, falloff, power);
        }
        else if (ReferenceEquals(type, this.SlopesSchema))
        {
            return PixelNodeBase.Gradient(ColorRamp.Descriptor.ReadField(value, "ramp"));
        }
        else if (ReferenceEquals(type, this.TextureSchema))
        {
            return PixelNodeBase.TextureMap(MaterialPalette.Descriptor.ReadField(value, "material"));
        }
        else if (ReferenceEquals(type, this.UniformSchema))
        {
            return PixelNodeBase.Solid(PackedColor.BaseColors.ReadField(value, "color"));
        }
        else
        {
            return base.Deserialize(value);
        }
    }
    [Constructor]
    public PixelSchema()
    {
        // The base type is built first because every other type derives from it and uses it as the
        // type of its source fields. Constraint strings such as "# >= -1000 && # <= 1000" restrict
        // a field's value.
        this.baseSchema = ClassType.NewBuilder("Tinman.Pixel", TerrainCacheConfig.Instance).Define().Define(this).Build();
        this.AdjustSchema = ClassType.NewBuilder("Tinman.Pixel.Adjust", TerrainCacheConfig.Instance).Define(this.baseSchema)
            .Define("source", this.baseSchema, "# != null")
            .Define("brightness", ConfigType.Number, ConfigValue.ZeroValue, "# >= -1000 && # <= 1000")
            .Define("saturation", ConfigType.Number, ConfigValue.ZeroValue, "# >= -1000 && # <= 1000")
            .Define("slope", ConfigType.Bool).Build();
        this.AmbientSchema = ClassType.NewBuilder("Tinman.Pixel.Ambient", TerrainCacheConfig.Instance).Define(this.baseSchema)
            .Define("source", this.baseSchema, "# != null")
            .Define("color", PackedColor.BaseColors, PackedColor.BaseColors.ToValue((-281474976710656L))).Build();
        this.CombineSchema = ClassType.NewBuilder("Tinman.Pixel.Combine", TerrainCacheConfig.Instance).Define(this.baseSchema)
            .Define("first", this.baseSchema, "# != null")
            .Define("second", this.baseSchema, "# != null")
            .Define("op", PackedColor.ColorOperations, PackedColor.ColorOperations.ToValue(ColorOperation.Normal)).Build();
        this.ContourSchema = ClassType.NewBuilder("Tinman.Pixel.Contour", TerrainCacheConfig.Instance).Define(this.baseSchema)
            .Define("source", this.baseSchema, "# != null")
            .Define("value", ContourRange.EnumDescriptor).Define("range", ContourRange.Descriptor)
            .Define("strength", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0")
            .Define("colorLine", PackedColor.BaseColors, PackedColor.BaseColors.ToValue(0L))
            .Define("colorFill", PackedColor.BaseColors, PackedColor.BaseColors.ToValue(0L))
            .Define("material", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0 && # <= 255").Build();
        this.CoverageSchema = ClassType.NewBuilder("Tinman.Pixel.Coverage", TerrainCacheConfig.Instance).Define(this.baseSchema)
            .Define("ramp", ColorRamp.Descriptor)
            .Define("adjust", ConfigType.Bool, ConfigValue.FalseValue).Build();
        this.DirectionalSchema = ClassType.NewBuilder("Tinman.Pixel.Directional", TerrainCacheConfig.Instance).Define(this.baseSchema)
            .Define("source", this.baseSchema, "# != null")
            .Define("color", PackedColor.BaseColors, PackedColor.BaseColors.ToValue(-1L))
            .Define("vector", Converter.VectorDescriptor, Converter.VectorDescriptor.ToValue(new Vector3(1, 1, -2)))
            .Build();
        this.DisplacementSchema = ClassType.NewBuilder("Tinman.Pixel.Displacement", TerrainCacheConfig.Instance).Define(this.baseSchema)
            .Define("ramp", ColorRamp.Descriptor)
            .Define("adjust", ConfigType.Bool, ConfigValue.FalseValue).Build();
        this.ElevationSchema = ClassType.NewBuilder("Tinman.Pixel.Elevation", TerrainCacheConfig.Instance).Define(this.baseSchema)
            .Define("ramp", ColorRamp.Descriptor)
            .Define("adjust", ConfigType.Bool, ConfigValue.FalseValue).Build();
        // The defaults 0, 1, 2 and 3 match the defaults of PixelNodeBase.Channels, so an empty
        // Material config yields the same node as Channels().
        this.MaterialSchema = ClassType.NewBuilder("Tinman.Pixel.Material", TerrainCacheConfig.Instance).Define(this.baseSchema)
            .Define("red", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0 && # <= 255")
            .Define("green", ConfigType.Number, ConfigValue.OneValue, "# >= 0 && # <= 255")
            .Define("blue", ConfigType.Number, ConfigValue.NewNumber(2), "# >= 0 && # <= 255")
            .Define("alpha", ConfigType.Number, ConfigValue.NewNumber(3), "# >= 0 && # <= 255").Build();
        this.MaterialKeysSchema = ClassType.NewBuilder("Tinman.Pixel.MaterialKeys", TerrainCacheConfig.Instance)
            .Define(this.baseSchema)
            .Define("material", MaterialPalette.Descriptor, "# != null").Build();
        this.NormalsSchema = ClassType.NewBuilder("Tinman.Pixel.Normals", TerrainCacheConfig.Instance)
            .Define(this.baseSchema)
            .Define("stretch", ConfigType.Bool, ConfigValue.FalseValue).Build();
        this.OcclusionSchema = ClassType.NewBuilder("Tinman.Pixel.Occlusion", TerrainCacheConfig.Instance)
            .Define(this.baseSchema)
            .Define("pad", ConfigType.Number, ConfigValue.ZeroValue)
            .Define("range", ConfigType.Number, ConfigValue.ZeroValue).Build();
        this.ShadeSchema = ClassType.NewBuilder("Tinman.Pixel.Shade", TerrainCacheConfig.Instance).Define(this.baseSchema)
            .Define("source", this.baseSchema, "# != null")
            .Define("colorFrom", PackedColor.BaseColors)
            .Define("colorTo", PackedColor.BaseColors)
            .Define("elevationFrom", ConfigType.Number)
            .Define("elevationTo", ConfigType.Number)
            .Define("falloff", ConfigType.Number, "# > 0")
            .Define("power", ConfigType.Number, ConfigValue.OneValue).Build();
        this.SlopesSchema = ClassType.NewBuilder("Tinman.Pixel.Slopes", TerrainCacheConfig.Instance).Define(this.baseSchema)
            .Define("ramp", ColorRamp.Descriptor).Build();
        this.TextureSchema = ClassType.NewBuilder("Tinman.Pixel.Texture", TerrainCacheConfig.Instance).Define(this.baseSchema)
            .Define("material", MaterialPalette.Descriptor).Build();
        this.UniformSchema = ClassType.NewBuilder("Tinman.Pixel.Uniform", TerrainCacheConfig.Instance).Define(this.baseSchema)
            .Define("color", PackedColor.BaseColors, "# != null").Build();
        // Built after UniformSchema because its default source is a fresh Uniform instance.
        this.ModulateSchema = ClassType.NewBuilder("Tinman.Pixel.Modulate", TerrainCacheConfig.Instance).Define(this.baseSchema)
            .Define("source", this.baseSchema, this.UniformSchema.Prototype().NewInstance()).Build();
    }
    /// <summary>
    /// The single schema instance used by Catalog and by every node's ToConfig.
    /// </summary>
    internal static readonly SingletonBase<PixelSchema> Instance = new DefaultSingleton<PixelSchema>();
    internal readonly ClassType AdjustSchema;
    internal readonly ClassType AmbientSchema;
    internal readonly ClassType CombineSchema;
    internal readonly ClassType ContourSchema;
    internal readonly ClassType CoverageSchema;
    internal readonly ClassType DirectionalSchema;
    internal readonly ClassType DisplacementSchema;
    internal readonly ClassType ElevationSchema;
    internal readonly ClassType MaterialSchema;
    internal readonly ClassType MaterialKeysSchema;
    internal readonly ClassType ModulateSchema;
    internal readonly ClassType NormalsSchema;
    internal readonly ClassType OcclusionSchema;
    internal readonly ClassType ShadeSchema;
    internal readonly ClassType SlopesSchema;
    internal readonly ClassType TextureSchema;
    private readonly ClassType baseSchema;
    internal readonly ClassType UniformSchema;
}
sealed partial class ContourNode: PixelNodeBase
{
    public override ConfigValue ToConfig() =>
        PixelSchema.Instance.GetInstance().ContourSchema.Prototype().NewInstance()
            .SetConfigured("source", this.source)
            .SetChild("value", ContourRange.EnumDescriptor.ToValue(this.value))
            .SetChild("range", ContourRange.Descriptor.ToValue(this.range))
            .SetLong("strength", this.strength)
            .SetChild("colorFill", PackedColor.BaseColors.ToValue(this.colorFill))
            .SetChild("colorLine", PackedColor.BaseColors.ToValue(this.colorLine))
            .SetLong("material", this.material)
            .Resolve(this);
    /// <summary>
    /// Get the mode flags of this transform based on its parameters and
    /// the mode flags of its sources.
    /// </summary>
    public override BufferOptions Flags
    {
        get
        {
            // Low and Medium contour values need the elevation layer and High needs the material
            // layer; any other value adds nothing to the source's needs.
            switch(this.value)
            {
                case Priority3.Low:
                case Priority3.Medium:
                    return this.source.Options | BufferOptions.Elevation;

                case Priority3.High:
                    return this.source.Options | BufferOptions.Material;

                default:
                    return this.source.Options;
            }
        }
    }
    /// <summary>
    /// One more than the source's Index, and never below 1.
    /// </summary>
    public override int Extent => MathUtil.Max(1, this.source.Index + 1);
    private readonly long colorFill;
    private readonly long colorLine;
    private readonly ContourRange range;
    private readonly Priority3 value;
    private readonly int material;
    private readonly ISelector source;
    private readonly int strength;
    /// <summary>
    /// Transparent line or fill colors are stored as 0, so ToConfig writes 0 for them whatever
    /// transparent value was passed in.
    /// </summary>
    internal ContourNode(
        ISelector source, Priority3 value, ContourRange range, int material, long colorLine, long colorFill, int strength) =>
        (this.source, this.value, this.range, this.material, this.colorLine, this.colorFill, this.strength) =
            (source, value, range, material,
                PackedColor.IsTransparent(colorLine) ? 0 : colorLine,
                PackedColor.IsTransparent(colorFill) ? 0 : colorFill,
                strength);
}
sealed class LitNode: PixelNodeBase
{
    /// <summary>
    /// Serializes as nested configs. The source is wrapped by an Ambient config unless the ambient
    /// is black, then wrapped once per light in insertion order, so the last light added ends up
    /// outermost.
    /// </summary>
    public override ConfigValue ToConfig()
    {
        ConfigValue config = this.source.ToConfig();
        if (!this.ambient.Equals(Color.Black))
        {
            config = PixelSchema.Instance.GetInstance().AmbientSchema.Prototype().NewInstance()
                .SetChild("source", config)
                .SetChild("color", this.ambient.ToConfig());
        }
        for (int i = 0; i < this.lights.Count; i++)
        {
            Pair<Vector32, Color> light = this.lights.GetAt(i);
            config = PixelSchema.Instance.GetInstance().DirectionalSchema.Prototype().NewInstance()
                .SetChild("source", config)
                .SetChild("color", light.Second.ToConfig())
                .SetChild("vector", Converter.VectorDescriptor.ToValue(Converter.ToVector3(light.First)));
        }
        return config.Resolve(this);
    }
    public override BufferOptions Flags
    {
        get
        {
            // Elevation is requested only when at least one directional light exists.
            if (this.lights.Count > 0)
            {
                return this.source.Options | BufferOptions.Elevation;
            }
            else
            {
                return this.source.Options;
            }
        }
    }
    public override int Extent => this.source.Index;
    /// <summary>
    /// Unlike the base method, this changes and returns the same node, so a later Select replaces
    /// the ambient color rather than adding a second one.
    /// </summary>
    public override ISelector Select(long color)
    {
        this.ambient = Color.FromPacked(color | (-281474976710656L));
        return this;
    }
    /// <summary>
    /// The direction is normalized on entry, so its length does not scale the light's contribution.
    /// </summary>
    public override ISelector SelectFrom(Vector32 direction, long color)
    {
        this.lights.Add(
            Pair<Vector32, Color>.Create(direction.Normalized(), Color.FromPacked(color | (-281474976710656L))));
        return this;
    }
    protected override void Evaluate(RenderTarget target, ColorBuffer buffer)
    {
        this.source.Update(target, buffer);
        // The normals raster holds three floats per pixel, so normalIndex advances by three for
        // each column.
        float[] normals = target.Values.Samples;
        long[] samples = buffer.Samples;
        int width = target.Width;
        int height = target.Height;
        Pair<Vector32, Color>[] entries = this.lights.Items;
        int count = this.lights.Count;
        // Adjust by diffuse.
        for (int row = 0; row < height; row++)
        { // For each row in the target:
            int normalIndex = target.Values.Offset(row);
            int index = buffer.Offset(row);
            for (int col = 0; col < width; col++)
            { // For each pixel in the row
                float nx = normals[normalIndex++], ny = normals[normalIndex++], nz = normals[normalIndex++];
                float red, green, blue;
                red = this.ambient.Red;
                green = this.ambient.Green;
                blue = this.ambient.Blue;
                for (int light = 0; light < count; light++)
                { // For each directional light
                    var entry = entries[light];
                    float dot = entry.First.Dot(nx, ny, nz);
                    // A light adds to a pixel only when the dot product of its direction and the
                    // normal is not non-negative. The dot is subtracted, so the amount grows as
                    // the surface faces the light more directly; for example, dot -0.5 with a
                    // light red of 0.8 adds 0.4 to red.
                    if (!(dot >= 0f))
                    {
                        Color color = entry.Second;
                        red -= dot * color.Red;
                        green -= dot * color.Green;
                        blue -= dot * color.Blue;
                    }
                }
                // Multiply over existing color.
                long pixel = samples[index];
                // The summed light multiplies each 16-bit channel of the existing pixel and is
                // capped at 0xffff. For example, ambient 0.2 plus 0.4 of light gives 0.6, so a red
                // channel of 40000 becomes 24000.
                red *= pixel >> 32 & 0xffff;
                green *= pixel >> 16 & 0xffff;
                blue *= pixel & 0xffff;
                if (red > 0xffff) { red = 0xffff; }
                if (green > 0xffff) { green = 0xffff; }
                if (blue > 0xffff) { blue = 0xffff; }
                samples[index++] =
                    (pixel & (-281474976710656L)) |
                    ((long) red << 32) | ((long) green << 16) | ((long) blue);
            }
        }
    }
    internal LitNode(ISelector source)
    {
        this.source = source;
        this.ambient = Color.Black;
        this.lights = new ArrayList<Pair<Vector32, Color>>(12);
    }
    private Color ambient;
    private readonly ArrayList<Pair<Vector32, Color>> lights;
    private readonly ISelector source;
}
sealed class MaterialNode: PixelNodeBase
{
    private readonly IntVector4 channels;
    private readonly MaterialPalette palette;
    /// <summary>
    /// A node built from a palette serializes as MaterialKeys; one built from channel indices
    /// serializes as Material with the four indices.
    /// </summary>
    public override ConfigValue ToConfig()
    {
        if (this.palette == null)
        {
            IntVector4 channels = this.channels;
            return PixelSchema.Instance.GetInstance().MaterialSchema.Prototype().NewInstance()
                .SetLong("red", channels.X)
                .SetLong("green", channels.Y)
                .SetLong("blue", channels.Z)
                .SetLong("alpha", channels.W)
                .Resolve(this);
        }
        else
        {
            return PixelSchema.Instance.GetInstance().MaterialKeysSchema.Prototype().NewInstance()
                .SetConfigured("material", this.palette)
                .Resolve(this);
        }
    }
    public override BufferOptions Flags => BufferOptions.Material;
    public override int Extent => 0;
    protected override void Evaluate(RenderTarget target, ColorBuffer buffer)
    {
        HeightmapRegion canvas = target.Canvas;
        int width = target.Width;
        int height = target.Height;
        // One material key per pixel from the packed grid, indexed by the canvas offset.
        long[] keys = canvas.PackedGrid.Samples;
        long[] samples = buffer.Samples;
        for (int row = 0; row < height; row++)
        {
            int keyIndex = canvas.Offset(row);
            int index = buffer.Offset(row);
            // In channel mode each output byte is MaterialMath.FindChannelIndex of the pixel's key
            // for the configured channel, with alpha taken as 255 minus that value. A negative
            // channel index yields 0 for that byte, alpha included.
            if (this.palette == null)
            {
                for (int col = 0; col < width; col++)
                {
                    long key = keys[keyIndex];
                    samples[index] = PackedColor.FromBytes(
                        this.channels.X >= 0 ? MaterialMath.FindChannelIndex(key, this.channels.X) : 0,
                        this.channels.Y >= 0 ? MaterialMath.FindChannelIndex(key, this.channels.Y) : 0,
                        this.channels.Z >= 0 ? MaterialMath.FindChannelIndex(key, this.channels.Z) : 0,
                        this.channels.W >= 0 ? 255 - MaterialMath.FindChannelIndex(key, this.channels.W) : 0);
                    index++;
                    keyIndex++;
                }
            }
            else
            {
                for (int col = 0; col < width; col++)
                {
                    // In palette mode the palette mixes the color straight from the key.
                    samples[index] = this.palette.MixColor(keys[keyIndex]);
                    index++;
                    keyIndex++;
                }
            }
        }
    }
    internal MaterialNode(MaterialPalette palette)
    {
        this.palette = palette;
        this.channels = IntVector4.Zero;
    }
    internal MaterialNode(IntVector4 channels)
    {
        this.channels = channels;
        this.palette = null;
    }
}
sealed class ModulateNode: PixelNodeBase
{
    public override ConfigValue ToConfig()
    {
        return PixelSchema.Instance.GetInstance().ModulateSchema.Prototype().NewInstance()
            .SetConfigured("source", this.source)
            .Resolve(this);
    }
    /// <summary>
    /// Adds Coverage to the source's needs, since it reads the canvas height samples.
    /// </summary>
    public override BufferOptions Flags => this.source.Options | BufferOptions.Coverage;
    public override int Extent => this.source.Index;
    protected override void Evaluate(RenderTarget target, ColorBuffer buffer)
    {
        this.source.Update(target, buffer);
        // Without an allocated height layer the source's colors pass through unchanged.
        if (target.Canvas.HeightsIfAllocated == null) { return; }
        HeightmapRegion canvas = target.Canvas;
        int width = target.Width;
        int height = target.Height;
        int[] heights = canvas.Heights.Samples;
        long[] samples = buffer.Samples;
        for (int row = 0; row < height; row++)
        {
            int heightIndex = canvas.Offset(row);
            int index = buffer.Offset(row);
            for (int col = 0; col < width; col++)
            {
                int value;
                // Pixels whose height sample is at or above 1073741823 keep the alpha the source
                // gave them.
                if ((value = heights[heightIndex]) < 1073741823)
                {
                    // The new alpha is the 16-bit alpha times ChannelScale.ScaleTo24 of the
                    // height, divided by 65535, with 32767 added first to round to nearest. For
                    // example, alpha 65535 and a scaled value of 32768 give (65535 * 32768 +
                    // 32767) / 65535 = 32768.
                    int alpha = (int) (((long) PackedColor.GetAlpha16(samples[index]) * ChannelScale.ScaleTo24(value) + 32767L) / 65535L);
                    // The pixel is masked before the new alpha is ORed in at bit 48, leaving the
                    // lower channels as they were.
                    samples[index] &= (281474976710655L);
                    samples[index] |= ((long) alpha) << 48;
                }
                index++;
                heightIndex++;
            }
        }
    }
    internal ModulateNode(ISelector source)
    {
        this.source = source;
    }
    private readonly ISelector source;
}
sealed class NormalsNode: PixelNodeBase
{
    public override ConfigValue ToConfig()
    {
        return PixelSchema.Instance.GetInstance().NormalsSchema.Prototype().NewInstance()
            .SetBool("stretch", this.stretch)
            .Resolve(this);
    }
    /// <summary>
    /// Reads only the normals derived from elevation and never calls a source, so nothing needs to
    /// fill the buffer first.
    /// </summary>
    public override BufferOptions Flags => BufferOptions.Elevation;
    public override int Extent => 1;
    protected override void Evaluate(RenderTarget target, ColorBuffer buffer)
    {
        int width, height;
        float[] normals = target.Values.Samples;
        long[] samples = buffer.Samples;
        width = target.Width;
        height = target.Height;
        for (int row = 0; row < height; row++)
        {
            int normalIndex = target.Values.Offset(row);
            int index = buffer.Offset(row);
            for (int col = 0; col < width; col++)
            {
                float nx = normals[normalIndex++];
                float ny = normals[normalIndex++];
                float nz = normals[normalIndex++];
                // Components in -1..1 are mapped to 0..1 with factor 0.5. With stretch, 0.5 is
                // instead divided by the largest absolute component so that component lands on 0
                // or 1; for example, normal (0, 0, -0.8) gives blue 0 with stretch and 0.1
                // without.
                float factor = this.stretch ? 0.5f / MathUtil.Max(MathUtil.Abs(nx), MathUtil.Abs(ny), MathUtil.Abs(nz)) : 0.5f;
                nx = nx * factor + 0.5f;
                ny = ny * factor + 0.5f;
                nz = nz * factor + 0.5f;
                // The mapped x, y and z become red, green and blue, with alpha fixed at 1.
                samples[index++] = PackedColor.FromFloats(nx, ny, nz, 1f);
            }
        }
    }
    internal NormalsNode(bool stretch) => this.stretch = stretch;
    private readonly bool stretch;
}
