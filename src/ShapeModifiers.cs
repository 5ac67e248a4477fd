/*
 * Renders vector shapes into heightmap sample buffers and defines the modifier, filter and
 * candidate-search objects used around shape reading. ColorRampRenderer walks a block of cells,
 * measures each cell's distance to the shape field and writes either one constant sample or a
 * three-corner blend of channel values, fading them over a falloff band. Shape modifiers are
 * immutable chains built through Combine, Extend, ExtendAlign, ExtendStyle and WithName. They are
 * applied by passing a coordinate system, metadata or style through Replace, ReplaceAlign and
 * ReplaceStyle. FilterGrammar and ModifierGrammar map configuration values to and from these
 * objects through shared singletons. CandidateSearch seeds candidates per orientation and keeps
 * those whose range the shape measures as touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// Rasterizes a shape into heightmap regions, either with a constant sample or by blending per-corner channels.
/// </summary>
internal sealed class ColorRampRenderer : AdaptiveRasterizer<HeightmapRegion>
{
    /// <summary>
    /// Width of the distance band over which values fade out; it is also the upper end of the
    /// interval returned by Next and the cut-off at or beyond which a cell counts as fully outside.
    /// </summary>
    private readonly double _falloff;
    /// <summary>
    /// Constant values written in single-sample mode. The channel constructor sets it to
    /// Sample.Empty, which is still what FillCell writes for a cell at distance zero in that mode.
    /// </summary>
    private readonly Sample _sample;
    /// <summary>
    /// Per-corner channel arrays indexed by an edge's corners A, B and C. When non-null, both fill
    /// methods take their blending branch; when null they take the constant-sample branch.
    /// </summary>
    private readonly ChannelIndex _channels;

    public override bool HasLowerBound => false;

    public override bool HasUpperBound => true;

    /// <summary>
    /// Distances queried from this renderer span 0 to _falloff, the same band in which FillRegion
    /// produces partial coverage.
    /// </summary>
    public override Interval Next() => Interval.FromBounds(0d, _falloff);

    protected override void FillCell(HeightmapRegion region, int start, int row, int width, int height, double distance)
    {
        // A cell at a distance of exactly zero takes the sample; any other distance resets the
        // cell's layers instead of writing values.
        if (distance == 0)
        {
            region.FillWith(_sample, start, row, width, height, 1);
        }
        else
        {
            region.ResetLayers(true, width, height, (BufferOptions)0x4000000F, start, row, 1);
        }
    }

    protected override void FillRegion(HeightmapRegion region, int start, int row, int width, int height, double x0, double y0, double dx, double dy, double scale, bool exact)
    {
        // Each layer is optional: a missing grid yields a null array, and writes to that layer are
        // skipped for every cell below.
        int[] heights = region.Heights?.Samples;
        int[] slopes = region.SlopeGrid?.Samples;
        int[] tints = region.TintGrid?.Samples;
        // The long-valued grids are cast to SampleBuffer<long> to reach their sample arrays.
        long[] masks = region.MaskGrid == null ? null : ((SampleBuffer<long>)region.MaskGrid).Samples;
        long[] packed = region.PackedGrid == null ? null : ((SampleBuffer<long>)region.PackedGrid).Samples;
        if (_channels == null)
        {
            // Null checks are taken once here so the per-cell loop only tests booleans.
            bool hasHeights = heights != null;
            bool hasSlopes = slopes != null;
            bool hasTints = tints != null;
            bool hasMasks = masks != null;
            bool hasPacked = packed != null;
            // The field is queried in its own units, so the falloff is divided by scale, and each
            // returned distance is multiplied back by scale before being compared with _falloff.
            // Example: falloff 4 and scale 2 give a query range of 2.
            double range = _falloff/scale;
            double py = y0;
            for (int j = 0; j < height; j++)
            {
                // Offset gives the array index of the block's first column in this row; index then
                // steps by one per column.
                int index = region.Offset(start, row + j);
                double px = x0;
                for (int i = 0; i < width; i++)
                {
                    // Positive distances are treated as outside the shape and zero or negative
                    // ones as inside, as the three branches below show.
                    double distance = Field.Offset(px, py, range)*scale;
                    // Every present layer is written for every cell, including zeros here, so no
                    // cell in the block keeps an earlier value.
                    if (distance >= _falloff)
                    {
                        // Fragment is completely outside shape.
                        if (hasHeights)
                            heights[index] = 0;

                        if (hasSlopes)
                            slopes[index] = 0;

                        if (hasTints)
                            tints[index] = 0;

                        if (hasMasks)
                            masks[index] = 0L;

                        if (hasPacked)
                            packed[index] = 0L;
                    }
                    else if (distance <= 0)
                    {
                        // Fragment is completely inside shape.
                        if (hasHeights)
                            heights[index] = _sample.Coverage;

                        if (hasSlopes)
                            slopes[index] = _sample.Displacement;

                        if (hasTints)
                            tints[index] = _sample.Elevation;

                        if (hasMasks)
                            masks[index] = _sample.Texture;

                        if (hasPacked)
                            packed[index] = _sample.Material;
                    }
                    else
                    {
                        // Coverage is one minus SmoothStep of the distance as a fraction of the
                        // band, clamped to [0, 1]; a distance of 1 in a band of 4 passes 0.25 to
                        // SmoothStep.
                        double coverage = MathUtil.Clamp(1 - MathUtil.SmoothStep(distance/_falloff), 0.0, 1.0);

                        // Fragment is at border of shape.
                        if (hasHeights)
                            heights[index] = (int)MathUtil.Clamp(_sample.Coverage * coverage, 0.0, 1.073741823E+09);

                        // Slope and tint are scaled by coverage and clamped to a range symmetric
                        // around zero, unlike the height above, which is clamped at zero from
                        // below.
                        if (hasSlopes)
                            slopes[index] = (int)MathUtil.Clamp(_sample.Displacement * coverage, -1.073741823E+09, 1.073741823E+09);

                        if (hasTints)
                            tints[index] = (int)MathUtil.Clamp(_sample.Elevation * coverage, -1.073741823E+09, 1.073741823E+09);

                        // The mask colour is scaled through PackedColor.Scale rather than by
                        // multiplying the packed long directly.
                        if (hasMasks)
                            masks[index] = PackedColor.Scale(_sample.Texture, coverage);

                        if (hasPacked)
                        {
                            // Coverage becomes an 8-bit weight by truncation; the sample's
                            // material receives that weight and an empty material the remainder.
                            // Example: coverage 0.4 gives 102 and 153.
                            int weight = (int)(coverage*255.0);
                            packed[index] = MaterialMath.BlendTopFour(_sample.Material, 0L, weight, 255 - weight);
                        }
                    }

                    // index and px advance together so each column reads its own position; px
                    // accumulates dx rather than being recomputed from x0.
                    ++index;
                    px = px + dx;
                }

                py = py + dy;
            }
        }
        else
        {
            // A layer is blended only when both its channel array and its region grid exist; the
            // flags below are fixed once per block.
            int[] coverages = _channels.Coverages;
            int[] displacements = _channels.Displacements;
            int[] elevations = _channels.Elevations;
            long[] textures = _channels.Textures;
            long[] materials = _channels.Materials;
            bool blendHeights = coverages != null && heights != null;
            bool blendSlopes = displacements != null && slopes != null;
            bool blendTints = elevations != null && tints != null;
            bool blendMasks = textures != null && masks != null;
            bool blendPacked = materials != null && packed != null;
            // With a height grid but no coverage channel, heights still receive the coverage
            // itself scaled to the same upper bound used by the height clamps.
            bool fillHeights = coverages == null && heights != null;
            // cleared keeps the region layers that _channels.Flags does not supply, and
            // ResetLayers runs on them for the whole block before any per-cell write.
            BufferOptions cleared = (BufferOptions)((uint)region.Layers & ~(uint)_channels.Flags);
            region.ResetLayers(true, width, height, cleared, start, row, 1);
            // If none of the region's layers appear in the channel flags, the reset has handled
            // everything and the per-cell loop is skipped.
            if ((region.Layers & cleared) == region.Layers)
                return;
            double range = _falloff/scale;
            double py = y0;
            for (int j = 0; j < height; j++)
            {
                int index = region.Offset(start, row + j);
                double px = x0;
                for (int i = 0; i < width; i++)
                {
                    // OffsetDetailed also returns the edge whose corners A, B and C index the
                    // channel arrays, and the three weights applied to those corners.
                    double distance = Field.OffsetDetailed(px, py, out Edge edge, out Vector3 weights, range) * scale;
                    if (distance >= _falloff)
                    {
                        // Fragment is completely outside shape.
                        if (blendHeights)
                            heights[index] = 0;

                        if (blendSlopes)
                            slopes[index] = 0;

                        if (blendTints)
                            tints[index] = 0;

                        if (blendMasks)
                            masks[index] = 0L;

                        if (blendPacked)
                            packed[index] = 0L;
                    }
                    else
                    {
                        // Inside the band the weights are multiplied by coverage so every blended
                        // layer fades together; at or inside the shape coverage is 1 and the
                        // weights stay unchanged. Example: coverage 0.5 halves each weight.
                        double coverage;
                        if (distance > 0)
                        {
                            coverage = MathUtil.Clamp(1 - MathUtil.SmoothStep(distance/_falloff), 0.0, 1.0);
                            weights = weights.Multiply(coverage);
                        }
                        else
                            coverage = 1;

                        if (blendHeights)
                            heights[index] = BlendCoverage(coverages[edge.A], coverages[edge.B], coverages[edge.C], weights);
                        else if (fillHeights)
                            heights[index] = (int)(coverage*1.073741823E+09);
                        if (blendSlopes)
                            slopes[index] = BlendSigned(displacements[edge.A], displacements[edge.B], displacements[edge.C], weights);
                        if (blendTints)
                            tints[index] = BlendSigned(elevations[edge.A], elevations[edge.B], elevations[edge.C], weights);
                        if (blendMasks)
                            masks[index] = BlendArgb64(textures[edge.A], textures[edge.B], textures[edge.C], weights);
                        if (blendPacked)
                            packed[index] = BlendMaterial(materials[edge.A], materials[edge.B], materials[edge.C], weights);
                    }

                    ++index;
                    px = px + dx;
                }

                py = py + dy;
            }
        }
    }

    /// <summary>
    /// Same per-cell rules as FillRegion, but each position comes from transform applied to the
    /// cell's column and row instead of from stepping x0 and y0 by dx and dy.
    /// </summary>
    protected override void FillRegionMapped(HeightmapRegion region, int start, int row, int width, int height, Matrix3 transform, double scale, bool exact)
    {
        int[] heights = region.Heights?.Samples;
        int[] slopes = region.SlopeGrid?.Samples;
        int[] tints = region.TintGrid?.Samples;
        long[] masks = region.MaskGrid == null ? null : ((SampleBuffer<long>)region.MaskGrid).Samples;
        long[] packed = region.PackedGrid == null ? null : ((SampleBuffer<long>)region.PackedGrid).Samples;
        if (_channels == null)
        {
            bool hasHeights = heights != null;
            bool hasSlopes = slopes != null;
            bool hasTints = tints != null;
            bool hasMasks = masks != null;
            bool hasPacked = packed != null;
            double range = _falloff/scale;
            for (int j = 0; j < height; j++)
            {
                int index = region.Offset(start, row + j);
                for (int i = 0; i < width; i++)
                {
                    // The point handed to the transform is the column i and row j within the block
                    // with a third component of 1; start and row only affect the array index.
                    double distance = ShapeExtensions.MeasureLength(Field, transform.TransformPoint(i, j, 1d), range)*scale;
                    if (distance >= _falloff)
                    {
                        // Fragment is completely outside shape.
                        if (hasHeights)
                            heights[index] = 0;

                        if (hasSlopes)
                            slopes[index] = 0;

                        if (hasTints)
                            tints[index] = 0;

                        if (hasMasks)
                            masks[index] = 0L;

                        if (hasPacked)
                            packed[index] = 0L;
                    }
                    else if (distance <= 0)
                    {
                        // Fragment is completely inside shape.
                        if (hasHeights)
                            heights[index] = _sample.Coverage;

                        if (hasSlopes)
                            slopes[index] = _sample.Displacement;

                        if (hasTints)
                            tints[index] = _sample.Elevation;

                        if (hasMasks)
                            masks[index] = _sample.Texture;

                        if (hasPacked)
                            packed[index] = _sample.Material;
                    }
                    else
                    {
                        double coverage = MathUtil.Clamp(1 - MathUtil.SmoothStep(distance/_falloff), 0.0, 1.0);

                        // Fragment is at border of shape.
                        if (hasHeights)
                            heights[index] = (int)MathUtil.Clamp(_sample.Coverage * coverage, 0.0, 1.073741823E+09);

                        if (hasSlopes)
                            slopes[index] = (int)MathUtil.Clamp(_sample.Displacement * coverage, -1.073741823E+09, 1.073741823E+09);

                        if (hasTints)
                            tints[index] = (int)MathUtil.Clamp(_sample.Elevation * coverage, -1.073741823E+09, 1.073741823E+09);

                        if (hasMasks)
                            masks[index] = PackedColor.Scale(_sample.Texture, coverage);

                        if (hasPacked)
                        {
                            int weight = (int)(coverage*255.0);
                            packed[index] = MaterialMath.BlendTopFour(_sample.Material, 0L, weight, 255 - weight);
                        }
                    }

                    ++index;
                }
            }
        }
        else
        {
            int[] coverages = _channels.Coverages;
            int[] displacements = _channels.Displacements;
            int[] elevations = _channels.Elevations;
            long[] textures = _channels.Textures;
            long[] materials = _channels.Materials;
            bool blendHeights = coverages != null && heights != null;
            bool blendSlopes = displacements != null && slopes != null;
            bool blendTints = elevations != null && tints != null;
            bool blendMasks = textures != null && masks != null;
            bool blendPacked = materials != null && packed != null;
            bool fillHeights = coverages == null && heights != null;
            // As in FillRegion, layers without a channel are reset for the whole block, and the
            // loop is skipped when that covers them all.
            BufferOptions cleared = (BufferOptions)((uint)region.Layers & ~(uint)_channels.Flags);
            region.ResetLayers(true, width, height, cleared, start, row, 1);
            if ((region.Layers & cleared) == region.Layers)
                return;
            double range = _falloff/scale;
            for (int j = 0; j < height; j++)
            {
                int index = region.Offset(start, row + j);
                for (int i = 0; i < width; i++)
                {
                    // This MeasureLength overload returns the edge and weights used to index and
                    // blend the channel arrays, mirroring OffsetDetailed.
                    double distance = ShapeExtensions.MeasureLength(Field, transform.TransformPoint(i, j, 1d), out Edge edge, out Vector3 weights, range)*scale;
                    if (distance >= _falloff)
                    {
                        // Fragment is completely outside shape.
                        if (blendHeights)
                            heights[index] = 0;

                        if (blendSlopes)
                            slopes[index] = 0;

                        if (blendTints)
                            tints[index] = 0;

                        if (blendMasks)
                            masks[index] = 0L;

                        if (blendPacked)
                            packed[index] = 0L;
                    }
                    else
                    {
                        double coverage;
                        if (distance > 0)
                        {
                            coverage = MathUtil.Clamp(1 - MathUtil.SmoothStep(distance/_falloff), 0.0, 1.0);
                            weights = weights.Multiply(coverage);
                        }
                        else
                            coverage = 1;

                        if (blendHeights)
                            heights[index] = BlendCoverage(coverages[edge.A], coverages[edge.B], coverages[edge.C], weights);
                        else if (fillHeights)
                            heights[index] = (int)(coverage*1.073741823E+09);
                        if (blendSlopes)
                            slopes[index] = BlendSigned(displacements[edge.A], displacements[edge.B], displacements[edge.C], weights);
                        if (blendTints)
                            tints[index] = BlendSigned(elevations[edge.A], elevations[edge.B], elevations[edge.C], weights);
                        if (blendMasks)
                            masks[index] = BlendArgb64(textures[edge.A], textures[edge.B], textures[edge.C], weights);
                        if (blendPacked)
                            packed[index] = BlendMaterial(materials[edge.A], materials[edge.B], materials[edge.C], weights);
                    }

                    ++index;
                }
            }
        }
    }

    /// <summary>
    /// Channel-mode constructor: instances built here take the blending branches in both fill
    /// methods because _channels is set.
    /// </summary>
    internal ColorRampRenderer(IRouteFactory<HeightmapRegion> factory, IVectorShape shape, ChannelIndex channels, double falloff) : base(factory, shape, false)
    {
        _channels = channels;
        _falloff = falloff;
        _sample = Sample.Empty;
    }

    /// <summary>
    /// Sample-mode constructor: _channels is null, so both fill methods write this one sample,
    /// scaled by coverage in the border band.
    /// </summary>
    internal ColorRampRenderer(IRouteFactory<HeightmapRegion> factory, IVectorShape shape, Sample sample, double falloff) : base(factory, shape, true)
    {
        _sample = sample;
        _falloff = falloff;
        _channels = null;
    }

    /// <summary>
    /// Each of the four colour channels of the three packed colours is read as a float, combined
    /// with the weights by a dot product and packed again, so the channels blend independently.
    /// </summary>
    [HotPath]
    internal static long BlendArgb64(long first, long second, long third, Vector3 weights) =>
        PackedColor.FromFloats(
            (float)weights.Dot(PackedColor.GetRedFloat(first), PackedColor.GetRedFloat(second), PackedColor.GetRedFloat(third)),
            (float)weights.Dot(PackedColor.GetGreenFloat(first), PackedColor.GetGreenFloat(second), PackedColor.GetGreenFloat(third)),
            (float)weights.Dot(PackedColor.GetBlueFloat(first), PackedColor.GetBlueFloat(second), PackedColor.GetBlueFloat(third)),
            (float)weights.Dot(PackedColor.GetAlphaFloat(first), PackedColor.GetAlphaFloat(second), PackedColor.GetAlphaFloat(third)));

    /// <summary>
    /// The weighted corner sum is clamped to the same non-negative range as the single-sample
    /// height path, then truncated to int.
    /// </summary>
    [HotPath]
    private static int BlendCoverage(int first, int second, int third, Vector3 weights) =>
        (int)MathUtil.Clamp(weights.Dot(first, second, third), 0.0, 1.073741823E+09);

    /// <summary>
    /// Same as BlendCoverage but clamped to the signed range used for slopes and tints.
    /// </summary>
    [HotPath]
    private static int BlendSigned(int first, int second, int third, Vector3 weights) =>
        (int)MathUtil.Clamp(weights.Dot(first, second, third), -1.073741823E+09, 1.073741823E+09);

    /// <summary>
    /// Weights become 0–255 by truncation and the fourth material slot is empty with weight 0.
    /// Example: weights (0.5, 0.25, 0.25) give 127, 63 and 63.
    /// </summary>
    [HotPath]
    private static long BlendMaterial(long first, long second, long third, Vector3 weights) =>
        MaterialMath.BlendFour(first, second, third, 0L, (int)(weights.X * 255.0), (int)(weights.Y * 255.0), (int)(weights.Z * 255.0), 0);
}

internal abstract partial class ShapeReaderBase : DisposableBase, IRouteSession, IAcquirable<IRouteSession>, Disposable, IDisposableResource, IDisposable, IRouteInfo, IDescribable
{
    /// <summary>
    /// Diagnostics gathered by the reader; AppendItemsTo copies them into another collector, and
    /// ReleaseResources sets this field to null.
    /// </summary>
    protected ErrorCollector Items;
    /// <summary>
    /// Route kind fixed at construction and returned by Flags unless a subclass overrides it.
    /// </summary>
    private readonly RouteKind _kind;
    /// <summary>
    /// Current modifier; null means none has been set, which GetModifierOrDefault maps to the
    /// identity modifier.
    /// </summary>
    private IRouteKey _modifier;

    #region Abstract

    public abstract bool IsEmpty { get; }

    public abstract CoordinateSystem GetCoordinateSystem();

    public abstract int GetCount();

    public abstract ArrayReader GetAlignment();

    public abstract Alignment GetOrigin();

    public abstract StyleFlags2 GetStyle();

    public abstract IVectorShape GetShape();

    public abstract bool IsValid();

    #endregion

    #region Delegates

    public virtual RouteKind Flags => _kind;

    /// <inheritdoc/>
    public IRouteSession AsShape() => (IRouteSession)TryAcquire();

    /// <inheritdoc/>
    public IRouteSession Derive(IRouteKey modifier)
    {
        // Derive changes this session in place rather than creating a new one. The same instance
        // returns early without raising OnModifierChanged, while an equal but distinct instance
        // still counts as a change, since the test is by reference.
        if (ReferenceEquals(_modifier, modifier))
            return this;

        _modifier = modifier;
        OnModifierChanged();
        return this;
    }

    /// <inheritdoc/>
    public void AppendItemsTo(ErrorCollector collector) => collector.AddRange((IEnumerable<Diagnostic2>)Items);

    #endregion

    #region Protected

    /// <summary>
    /// Initialize a new instance of the <see cref="ShapeReaderBase" /> object.
    /// </summary>
    protected ShapeReaderBase(RouteKind kind = RouteKind.All) : base(false)
    {
        _kind = kind;
        Items = new ErrorCollector();
    }

    /// <summary>
    /// The modifier and diagnostics are dropped before the base release runs.
    /// </summary>
    protected override void ReleaseResources()
    {
        _modifier = null;
        Items = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Callers get a usable modifier even before Derive has been called.
    /// </summary>
    protected IRouteKey GetModifierOrDefault() =>
        _modifier ?? ModifierBase.Identity;
    #endregion

    #region Internal

    /// <summary>
    /// Empty hook called by Derive after _modifier has been replaced; subclasses override it to
    /// rebuild state that depends on the modifier.
    /// </summary>
    [Hook]
    protected virtual void OnModifierChanged()
    {
    }

    #endregion
}

/// <summary>
/// Represents a filter.
/// </summary>
internal abstract partial class ReadSkipFilter : IRouteChecker, IFactory
{
    #region Abstract implementation

    /// <inheritdoc/>
    public abstract ConfigValue ToConfigValue();

    /// <inheritdoc/>
    public abstract bool Check(IRouteInfo info);

    #endregion

    #region Public

    /// <summary>Gets a <see cref="IBinder{T}"/> for <see cref="ReadSkipFilter"/> objects.</summary>
    public static IBinder<IRouteChecker> Instances => FilterGrammar.Singleton.GetInstance();

    /// <summary>
    /// Gets a filter that always reads.
    /// </summary>
    [Singleton]
    public static readonly IRouteChecker ReadFilter = new BooleanFilter(true);

    /// <summary>
    /// Gets a filter that always skips.
    /// </summary>
    [Singleton]
    public static readonly IRouteChecker SkipFilter = new BooleanFilter(false);

    #endregion

    /// <summary>
    /// Protected, so filters come only from subclasses such as BooleanFilter.
    /// </summary>
    protected ReadSkipFilter()
    {
    }
}

/// <summary>
/// Reads filters from configuration values.
/// </summary>
internal sealed class FilterGrammar : ConfiguratorObject<IRouteChecker>
{
    /// <summary>
    /// Shared grammar; ReadSkipFilter.Instances and BooleanFilter.ToConfigValue both go through it,
    /// so they see the same pattern objects that Deserialize compares against.
    /// </summary>
    internal static readonly SingletonBase<FilterGrammar> Singleton = new DefaultSingleton<FilterGrammar>();

    /// <summary>
    /// ReadPattern and SkipPattern are concrete types extending the abstract filter pattern and are
    /// matched by reference in Deserialize.
    /// </summary>
    internal readonly ClassType ReadPattern;
    internal readonly ClassType SkipPattern;
    private readonly ClassType _filterPattern;

    public override ConfigType Schema => _filterPattern;

    #region Protected

    /// <inheritdoc />
    protected override IRouteChecker Deserialize(ConfigValue value)
    {
        var type = value.ValueType;

        // Read and Skip values map back to the shared ReadFilter and SkipFilter instances; any
        // other type goes to the base resolver.
        if (ReferenceEquals(type, ReadPattern))
            return ReadSkipFilter.ReadFilter;

        if (ReferenceEquals(type, SkipPattern))
            return ReadSkipFilter.SkipFilter;

        return base.Deserialize(value);
    }

    #endregion

    [Constructor]
    public FilterGrammar()
    {
        // The abstract pattern is built first because both concrete patterns extend it, and it
        // registers this grammar as its resolver.
        _filterPattern = ClassType.NewBuilder("Tinman.Shape.Filter", (TinmanModule)TerrainCacheConfig.Instance).Abstract().Resolver((IResolverFactory)this).Build();
        ReadPattern = ClassType.NewBuilder("Tinman.Shape.Filter.Read", (TinmanModule)TerrainCacheConfig.Instance).Extends(_filterPattern).Build();
        SkipPattern = ClassType.NewBuilder("Tinman.Shape.Filter.Skip", (TinmanModule)TerrainCacheConfig.Instance).Extends(_filterPattern).Build();
    }
}

/// <summary>
/// Represents a boolean constant.
/// </summary>
internal sealed class BooleanFilter : ReadSkipFilter
{
    /// <summary>
    /// Result of every Check call; the route info passed in is ignored.
    /// </summary>
    private readonly bool _value;

    /// <inheritdoc/>
    public override ConfigValue ToConfigValue()
    {
        // Serializes as the Read or Skip pattern, which FilterGrammar.Deserialize turns back into
        // the shared singleton rather than this instance.
        var grammar = FilterGrammar.Singleton.GetInstance();

        return (_value ? grammar.ReadPattern : grammar.SkipPattern).AsValue().NewInstance().Resolve(this);
    }

    /// <inheritdoc/>
    public override bool Check(IRouteInfo info) => _value;

    internal BooleanFilter(bool value)
    {
        _value = value;
    }
}

/// <summary>
/// Base class for shape modifications that leave everything unchanged by default.
/// </summary>
internal abstract class ModifierBase : ShapeModifier
{
    /// <summary>Gets a <see cref="IBinder{T}"/> for <see cref="ShapeModifier"/> objects.</summary>
    public static IBinder<IRouteKey> ModifierInstances => ModifierGrammar.Singleton.GetInstance();

    /// <inheritdoc/>
    [Hook]
    public override ConfigValue ToConfigValue() =>
        ConfigValue.EmptyValue;

    /// <inheritdoc/>
    [Hook]
    public override CoordinateSystem Replace(int index, CoordinateSystem coordinateSystem) => coordinateSystem;

    /// <inheritdoc/>
    [Hook]
    public override ArrayReader ReplaceAlign(int index, ArrayReader metadata) => metadata;

    /// <inheritdoc/>
    [Hook]
    public override StyleFlags2 ReplaceStyle(int index, StyleFlags2 style) => style;

    protected ModifierBase()
    {
    }

    /// <summary>
    /// Gets the modification that has no effect.
    /// </summary>
    [Singleton]
    public static readonly IRouteKey Identity = new IdentityModifier();
}

/// <summary>
/// Represents a shape modification.
/// </summary>
internal abstract partial class ShapeModifier : IRouteKey, IFactory, IEquatable<IRouteKey>
{
    #region Abstract implementation

    /// <inheritdoc/>
    public abstract ConfigValue ToConfigValue();

    /// <inheritdoc/>
    public abstract CoordinateSystem Replace(int index, CoordinateSystem coordinateSystem);

    /// <inheritdoc/>
    public abstract ArrayReader ReplaceAlign(int index, ArrayReader metadata);

    /// <inheritdoc/>
    public abstract StyleFlags2 ReplaceStyle(int index, StyleFlags2 style);

    #endregion

    #region Public

    /// <inheritdoc/>
    public virtual IRouteKey Combine(IRouteKey other)
    {
        // An identity modifier on the right adds nothing, so this is returned; anything else is
        // wrapped in a SequenceModifier with this applied first.
        if (other is IdentityModifier)
            return this;

        return new SequenceModifier(this, other);
    }

    /// <inheritdoc/>
    public virtual bool Equals(IRouteKey other) => ReferenceEquals(other, this);

    /// <inheritdoc/>
    public virtual IRouteKey WithName(string name = null) => Combine(new IdModifier(name));

    /// <inheritdoc/>
    public virtual IRouteKey Extend(CoordinateSystem coordinateSystem) =>
        Combine(new SetModifier(coordinateSystem, null, StyleFlags2.All));

    /// <inheritdoc/>
    public virtual IRouteKey ExtendAlign(ArrayReader metadata) =>
        Combine(new SetModifier(null, metadata, StyleFlags2.All));

    /// <inheritdoc/>
    public virtual IRouteKey ExtendStyle(StyleFlags2 style) =>
        Combine(new SetModifier(null, null, style));

    #endregion

    protected ShapeModifier()
    {
    }
}

/// <summary>
/// Represents two modifications applied one after the other.
/// </summary>
internal sealed class SequenceModifier : ModifierBase
{
    /// <summary>
    /// Applied first in Replace, ReplaceAlign and ReplaceStyle. Extend, ExtendAlign and ExtendStyle
    /// push new settings into this part and recombine it with _second, so _second can still
    /// override them.
    /// </summary>
    private readonly IRouteKey _first;
    /// <summary>
    /// Receives _first's output. WithName renames this part and recombines it with _first, so the
    /// naming step stays at the end of the chain.
    /// </summary>
    private readonly IRouteKey _second;

    #region Abstract implementation

    /// <inheritdoc/>
    public override ConfigValue ToConfigValue() =>
        ModifierGrammar.Singleton.GetInstance().AndPattern.AsValue().NewInstance()
            .SetConfigured("first", (IFactory) _first)
            .SetConfigured("second", (IFactory) _second)
            .Resolve(this);

    #endregion

    #region Public

    /// <inheritdoc/>
    public override bool Equals(IRouteKey other) =>
        base.Equals(other) || other is SequenceModifier sequence &&
            _first.Equals(sequence._first) &&
            _second.Equals(sequence._second);

    /// <inheritdoc/>
    public override IRouteKey WithName(string name = null) =>
        _first.Combine(_second.WithName(name));

    /// <inheritdoc/>
    public override CoordinateSystem Replace(int index, CoordinateSystem coordinateSystem) =>
        _second.Replace(index, _first.Replace(index, coordinateSystem));

    /// <inheritdoc/>
    public override ArrayReader ReplaceAlign(int index, ArrayReader metadata) =>
        _second.ReplaceAlign(index, _first.ReplaceAlign(index, metadata));

    /// <inheritdoc/>
    public override StyleFlags2 ReplaceStyle(int index, StyleFlags2 style) =>
        _second.ReplaceStyle(index, _first.ReplaceStyle(index, style));

    /// <inheritdoc/>
    public override IRouteKey Extend(CoordinateSystem coordinateSystem) =>
        _first.Extend(coordinateSystem).Combine(_second);

    /// <inheritdoc/>
    public override IRouteKey ExtendAlign(ArrayReader metadata) =>
        _first.ExtendAlign(metadata).Combine(_second);

    /// <inheritdoc/>
    public override IRouteKey ExtendStyle(StyleFlags2 style) =>
        _first.ExtendStyle(style).Combine(_second);

    #endregion

    /// <summary>
    /// Equality compares both parts with their own Equals, so two sequences built separately from
    /// equal parts are equal.
    /// </summary>
    internal SequenceModifier(IRouteKey first, IRouteKey second)
    {
        _first = first;
        _second = second;
    }
}

/// <summary>
/// Reads shape modifications from configuration values.
/// </summary>
internal sealed class ModifierGrammar : ConfiguratorObject<IRouteKey>
{
    /// <summary>
    /// Shared grammar; every modifier's ToConfigValue builds its value from the patterns of this
    /// one instance.
    /// </summary>
    internal static readonly SingletonBase<ModifierGrammar> Singleton = new DefaultSingleton<ModifierGrammar>();

    /// <summary>
    /// Concrete patterns matched by reference in Deserialize, one for each serializable modifier
    /// kind.
    /// </summary>
    internal readonly ClassType AndPattern;
    internal readonly ClassType IdPattern;
    internal readonly ClassType SetPattern;
    internal readonly ClassType ModifyPattern;

    /// <summary>
    /// The abstract Modify pattern is the schema; every concrete modifier pattern extends it.
    /// </summary>
    public override ConfigType Schema => ModifyPattern;

    #region Protected

    /// <inheritdoc />
    protected override IRouteKey Deserialize(ConfigValue value)
    {
        var type = value.ValueType;

        // An And value is rebuilt through Combine rather than a direct SequenceModifier, so
        // identity parts collapse and two Set parts merge into one.
        if (ReferenceEquals(type, AndPattern))
        {
            var first = ReadChild(value, "first");
            var second = ReadChild(value, "second");

            return first.Combine(second);
        }

        // If first reads as the identity modifier, WithName goes through ShapeModifier.WithName,
        // and IdentityModifier.Combine returns the new IdModifier on its own.
        if (ReferenceEquals(type, IdPattern))
        {
            var first = ReadChild(value, "first");
            var name = value.GetString("name", false);

            return first.WithName(name);
        }

        // Settings are layered onto first in order: coordinate system, then metadata, then values.
        // Each is applied only when present, and values equal to StyleFlags2.All, the field
        // default, leave the style untouched.
        if (ReferenceEquals(type, SetPattern))
        {
            var modifier = ReadChild(value, "first");
            var coordinateSystem = CoordinateSystem.Factory.ReadChild(value, "georef");
            var text = value.GetString("metadata", false);
            var metadata = text != null ? ArrayBuilder.Parse(text) : null;
            var values = ShapeFeature.DimensionSet.ReadChild(value, "values");

            if (coordinateSystem != null)
                modifier = modifier.Extend(coordinateSystem);

            if (metadata != null)
                modifier = modifier.ExtendAlign(metadata);

            if (values != StyleFlags2.All)
                modifier = modifier.ExtendStyle(values);

            return modifier;
        }
        return base.Deserialize(value);
    }

    /// <inheritdoc />
    protected override IRouteKey NullInstance() =>
        ModifierBase.Identity;
    #endregion

    [Constructor]
    public ModifierGrammar()
    {
        // ModifyPattern is built first because every concrete pattern extends it and uses it as
        // the type of its nested modifier fields.
        ModifyPattern = ClassType.NewBuilder("Tinman.Shape.Modify", (TinmanModule)TerrainCacheConfig.Instance).Abstract().Resolver((IResolverFactory)this).Build();
        // Both children of And carry a not-null constraint, whereas the first field of Id and Set
        // has neither a default nor a constraint.
        AndPattern = ClassType.NewBuilder("Tinman.Shape.Modify.And", (TinmanModule)TerrainCacheConfig.Instance).Extends(ModifyPattern)
            .Field("first", (ConfigType)ModifyPattern, "# != null")
            .Field("second", (ConfigType)ModifyPattern, "# != null")
            .Build();
        // The name defaults to "id", the same fallback IdModifier applies to its own name.
        IdPattern = ClassType.NewBuilder("Tinman.Shape.Modify.Id", (TinmanModule)TerrainCacheConfig.Instance).Extends(ModifyPattern)
            .Field("name", ConfigType.Text, ConfigValue.NewString("id"), "# != null")
            .Field("first", (ConfigType)ModifyPattern, (ConfigValue)null, (string)null)
            .Build();
        // values defaults to the serialized StyleFlags2.All, which Deserialize treats as no style
        // change.
        SetPattern = ClassType.NewBuilder("Tinman.Shape.Modify.Set", (TinmanModule)TerrainCacheConfig.Instance).Extends(ModifyPattern)
            .Field("georef", CoordinateSystem.Factory.Name, (ConfigValue)null, (string)null)
            .Field("metadata", ConfigType.Text, (ConfigValue)null, (string)null)
            .Field("values", ShapeFeature.DimensionSet.Name, ShapeFeature.DimensionSet.ToValue(StyleFlags2.All), (string)null)
            .Field("first", (ConfigType)ModifyPattern, (ConfigValue)null, (string)null)
            .Build();
    }
}

/// <summary>
/// Represents a modification that assigns an identifier.
/// </summary>
internal sealed class IdModifier : ModifierBase
{
    /// <summary>
    /// Key under which ReplaceAlign stores the element index in the metadata. Combine puts any
    /// non-Id modifier ahead of this one: combining with a SetModifier becomes set.Combine(id), a
    /// sequence with the set first, so the id is written last.
    /// </summary>
    private readonly string _name;

    #region Abstract implementation

    /// <inheritdoc/>
    public override ConfigValue ToConfigValue() =>
        ModifierGrammar.Singleton.GetInstance().IdPattern.AsValue().NewInstance()
            .SetString("name", _name)
            .Resolve(this);

    #endregion

    #region Public

    /// <inheritdoc/>
    public override IRouteKey Combine(IRouteKey other) => other is IdModifier ? base.Combine(other) : other.Combine(this);

    /// <inheritdoc/>
    public override bool Equals(IRouteKey other) =>
        base.Equals(other) || other is IdModifier id && _name == id._name;

    /// <inheritdoc/>
    public override IRouteKey WithName(string name = null) => new IdModifier(name);

    /// <inheritdoc/>
    public override CoordinateSystem Replace(int index, CoordinateSystem coordinateSystem) => coordinateSystem;

    /// <inheritdoc/>
    public override ArrayReader ReplaceAlign(int index, ArrayReader metadata) =>
        metadata.ToBuilder().Set(_name, index, null);

    /// <inheritdoc/>
    public override StyleFlags2 ReplaceStyle(int index, StyleFlags2 style) => style;

    #endregion

    /// <summary>
    /// The name passes through StringUtil.DefaultIfEmpty with "id" as the fallback, matching the
    /// IdPattern default.
    /// </summary>
    internal IdModifier(string name)
    {
        _name = StringUtil.DefaultIfEmpty(name, "id", false);
    }
}

/// <summary>
/// Represents an operation that has no effect.
/// </summary>
internal sealed class IdentityModifier : ModifierBase
{
    #region Abstract implementation

    /// <inheritdoc/>
    public override ConfigValue ToConfigValue() =>
        ConfigValue.NullValue;

    #endregion

    #region Public

    /// <inheritdoc/>
    public override IRouteKey Combine(IRouteKey other) => other;

    /// <inheritdoc/>
    public override CoordinateSystem Replace(int index, CoordinateSystem coordinateSystem) => coordinateSystem;

    /// <inheritdoc/>
    public override ArrayReader ReplaceAlign(int index, ArrayReader metadata) => metadata;

    /// <inheritdoc/>
    public override StyleFlags2 ReplaceStyle(int index, StyleFlags2 style) => style;

    /// <inheritdoc/>
    public override IRouteKey ExtendStyle(StyleFlags2 style)
    {
        // Restricting to StyleFlags2.All is treated as no change; any other style becomes a
        // SetModifier via the base, and this Combine returns it directly.
        if (style == StyleFlags2.All)
            return this;

        return base.ExtendStyle(style);
    }

    #endregion

    public IdentityModifier()
    {
    }
}

/// <summary>
/// Represents a modification that replaces the coordinate system, the metadata or the values.
/// </summary>
internal sealed class SetModifier : ModifierBase
{
    /// <summary>
    /// Null keeps the incoming coordinate system in Replace.
    /// </summary>
    private readonly CoordinateSystem _coordinateSystem;
    /// <summary>
    /// Null keeps the incoming metadata in ReplaceAlign.
    /// </summary>
    private readonly ArrayReader _metadata;
    /// <summary>
    /// Intersected with the incoming style in ReplaceStyle, so a set can only remove style flags.
    /// </summary>
    private readonly StyleFlags2 _values;

    #region Abstract implementation

    /// <inheritdoc/>
    public override ConfigValue ToConfigValue()
    {
        // Metadata is written as text through ToString(true) and read back with ArrayBuilder.Parse
        // in ModifierGrammar.
        var metadata = _metadata == null ? null : _metadata.ToString(true);

        return ModifierGrammar.Singleton.GetInstance().SetPattern.AsValue().NewInstance()
            .SetConfigured("georef", (IFactory)_coordinateSystem)
            .SetString("metadata", metadata)
            .SetChild("values", ShapeFeature.DimensionSet.ToValue(_values))
            .Resolve(this);
    }

    #endregion

    #region Public

    /// <inheritdoc/>
    public override IRouteKey Combine(IRouteKey other) =>
        other is SetModifier set
            ? new SetModifier(
                set._coordinateSystem == null ? _coordinateSystem : set._coordinateSystem,
                set._metadata == null ? _metadata : set._metadata,
                _values & set._values)
            : base.Combine(other);

    /// <inheritdoc/>
    public override bool Equals(IRouteKey other) =>
        base.Equals(other) ||
            other is SetModifier set &&
                EqualityHelper<INamedItem>.AreEqual(_coordinateSystem, set._coordinateSystem) &&
                EqualityHelper<ArrayReader>.AreEqual(_metadata, set._metadata) &&
                _values == set._values;

    /// <inheritdoc/>
    public override CoordinateSystem Replace(int index, CoordinateSystem coordinateSystem) => _coordinateSystem ?? coordinateSystem;

    /// <inheritdoc/>
    public override ArrayReader ReplaceAlign(int index, ArrayReader metadata) => _metadata ?? metadata;

    /// <inheritdoc/>
    public override StyleFlags2 ReplaceStyle(int index, StyleFlags2 style) => _values & style;

    /// <inheritdoc/>
    public override IRouteKey Extend(CoordinateSystem coordinateSystem)
    {
        // Extend replaces the coordinate system and returns this instance when it already equals
        // the new one.
        if (coordinateSystem.Equals((INamedItem)_coordinateSystem))
            return this;

        return new SetModifier(coordinateSystem, _metadata, _values);
    }

    /// <inheritdoc/>
    public override IRouteKey ExtendAlign(ArrayReader metadata)
    {
        // ExtendAlign replaces the metadata and returns this instance when it already equals the
        // new one.
        if (metadata.Equals(_metadata))
            return this;

        return new SetModifier(_coordinateSystem, metadata, _values);
    }

    /// <inheritdoc/>
    public override IRouteKey ExtendStyle(StyleFlags2 style)
    {
        // Unlike Extend and ExtendAlign, this intersects rather than replaces: flags {a, b}
        // extended with {b, c} keep only b. An identical style returns this instance.
        if (_values == style)
            return this;

        return new SetModifier(_coordinateSystem, _metadata, _values & style);
    }

    #endregion

    /// <summary>
    /// Combine merges two SetModifiers into one: the right-hand one's non-null coordinate system
    /// and metadata win and values are intersected, so a chain of sets stays a single SetModifier.
    /// </summary>
    internal SetModifier(CoordinateSystem coordinateSystem, ArrayReader metadata, StyleFlags2 values)
    {
        _coordinateSystem = coordinateSystem;
        _metadata = metadata;
        _values = values;
    }
}

/// <summary>
/// An abstract base class for selecting the candidates that a shape touches.
/// </summary>
/// <typeparam name="T0">The type of the candidates.</typeparam>
internal abstract class CandidateSearch<T0> where T0 : struct
{
    /// <summary>
    /// Number of orientations tried when seeding; orientations 0 through 5 each go through
    /// TryFromCategory.
    /// </summary>
    private const int OrientationCount = 6;

    /// <summary>
    /// Rectangle handed to Measure for a candidate.
    /// </summary>
    protected abstract Rect2d ToRange(T0 candidate);
    /// <summary>
    /// Orientation of a candidate, used to pick the per-face part and the transform.
    /// </summary>
    protected abstract Orientation ToCategory(T0 candidate);

    /// <summary>
    /// Seeds one candidate for an orientation; returning false leaves that orientation out.
    /// </summary>
    protected abstract bool TryFromCategory(Orientation orientation, out T0 candidate);
    /// <summary>
    /// Consulted only for candidates whose measure result is neither -1 nor 2.
    /// </summary>
    protected abstract bool IsDuplicate(T0 candidate, IDeque<T0> pending);

    /// <summary>
    /// Selects the candidates that a shape touches.
    /// </summary>
    /// <param name="shape">The shape.</param>
    /// <param name="resolution">The resolution used for measuring.</param>
    /// <param name="transforms">The optional transforms per orientation.</param>
    /// <param name="maxCount">The count of candidates up to which pending ones are refined.</param>
    /// <returns>The selected candidates.</returns>
    [Synchronized]
    public T0[] SelectCandidates(IVectorShape shape, double resolution, TransformTable transforms, int maxCount)
    {
        // Both queues start with room for twelve entries; seeding adds at most six.
        IDeque<T0> pending = new Deque<T0>(12);
        IDeque<T0> selected = new Deque<T0>(12);

        for (Orientation orientation = 0; (int)orientation < OrientationCount; orientation++)
        {
            // In per-face mode an orientation is seeded only when the shape has a part for it;
            // otherwise every orientation is tried.
            if (shape.Mode != Alignment.PerFace || shape.WithMode(orientation) != null)
            {
                if (TryFromCategory(orientation, out T0 candidate))
                    pending.AddLast(candidate);
            }
        }

        // Each pass removes one pending candidate and adds at most one selected one, so the sum
        // never grows. With fewer seeds than maxCount this loop drains pending; with six seeds and
        // maxCount six or less it is skipped.
        while (selected.Length + pending.Length < maxCount && pending.Length > 0)
        {
            T0 candidate = pending.RemoveFirst();
            Orientation orientation = ToCategory(candidate);

            IVectorShape part;
            if (shape.Mode == Alignment.PerFace)
                part = shape.WithMode(orientation);
            else
                part = shape;

            Rect2d range = ToRange(candidate);
            ViewTransform transform;
            int result;
            // Without a transform for the orientation the range is measured directly; otherwise it
            // is mapped through the transform, the resolution is divided by the transform's scale
            // value and the simplified transform is passed along.
            if (transforms == null || (transform = transforms.Lookup(orientation)) == null)
                result = part.Measure(range, resolution, null);
            else
                result = part.Measure(transform.TransformRect(range), resolution / transform.ScaleValue(1, false), transform.Simplify());

            // -1 rejects the candidate, 2 selects it outright, and any other result selects it
            // only if IsDuplicate finds no match among the candidates still pending.
            if (result != -1)
            {
                if (result == 2)
                {
                    selected.AddLast(candidate);
                }
                else if (!IsDuplicate(candidate, pending))
                {
                    selected.AddLast(candidate);
                }
            }
        }

        // Whatever the first loop left pending is measured once more and kept on any non-negative
        // result, with no duplicate check.
        while (pending.Length > 0)
        {
            T0 candidate = pending.RemoveFirst();
            Orientation orientation = ToCategory(candidate);

            IVectorShape part;
            if (shape.Mode == Alignment.PerFace)
                part = shape.WithMode(orientation);
            else
                part = shape;

            Rect2d range = ToRange(candidate);
            ViewTransform transform;
            int result;
            if (transforms == null || (transform = transforms.Lookup(orientation)) == null)
                result = part.Measure(range, resolution, null);
            else
                result = part.Measure(transform.TransformRect(range), resolution, transform.Simplify());

            if (result >= 0)
                selected.AddLast(candidate);
        }

        // Candidates come out in the order they were selected.
        return ((ISequence<T0>)selected).ToArray();
    }

    protected CandidateSearch()
    {
    }
}
