/*
 * Builds brushes that write buffer layers (coverage, displacement, elevation, material, texture)
 * into a RenderTarget, and runs them. Paint cuts the requested layers down to the brush's
 * WriteLayers, calls the subclass's ApplyLayers, then invalidates those layers on the target.
 * Combinator methods such as Merge, Blend, Scale, Normalize and Wrap pass this brush and any
 * operand into new objects; BrushWrapper and BrushPair dispose their children when released. The
 * two Painter classes move pixels between a canvas and a region, one through a temporary buffer
 * and one directly. BrushSerializer turns config records back into factory and combinator calls,
 * and UniformBrush, RadialBrush and SlopeBrush write their ToConfig records in those same schemas.
 */
using System;

internal abstract partial class Brush : DisposableBase, ILayerState, IAcquirable<ILayerState>, Disposable, IDisposableResource, IDisposable, IFactory, IOptioned
{
  /// <summary>
  /// Pixel extent set by subclasses. RadialBrush passes its size for both; UniformBrush and every
  /// wrapper or pair pass 0, so HasArea is false for them.
  /// </summary>
  private readonly int height;
  private readonly int width;

  public abstract bool IsUniform { get; }
  public abstract BufferOptions ReadLayers { get; }
  public abstract BufferOptions WriteLayers { get; }
  /// <summary>
  /// Returns the shared BrushSerializer, which rebuilds brushes from config records.
  /// </summary>
  public static IBinder<ILayerState> Descriptor => BrushSerializer.Instance.GetInstance();
  /// <summary>
  /// The default config is ConfigValue.EmptyValue. UniformBrush, RadialBrush and SlopeBrush
  /// override it to emit a record in their BrushSerializer schema.
  /// </summary>
  [Hook]
  public virtual ConfigValue ToConfig()
  {
    return ConfigValue.EmptyValue;
  }
  [Hook]
  public virtual bool HasOutline => false;
  public int Height => height;
  /// <summary>
  /// True only when both dimensions are positive, e.g. a RadialBrush of size 16, and never for a
  /// 0×0 brush.
  /// </summary>
  public bool HasArea => width > 0 && height > 0;
  /// <summary>
  /// Every layer the brush touches, whether it reads it or writes it.
  /// </summary>
  public BufferOptions AllLayers => ReadLayers | WriteLayers;
  public int Width => width;
  /// <summary>
  /// Fills the chosen layers with one sample; all layers by default.
  /// </summary>
  [Factory]
  [Configure]
  public static ILayerState CreateUniform(Sample sample, BufferOptions layers = BufferOptions.All)
  {
    return new UniformBrush(sample, layers);
  }
  /// <summary>
  /// The defaults give a linear falloff (power 1) with no solid core (inner 0). Shape 2 makes
  /// RadialBrush's distance the Euclidean one, so the footprint is a disc.
  /// </summary>
  [Factory]
  [Configure]
  public static ILayerState CreateRadial(int size, double power = 1d, double inner = 0d, double shape = 2d)
  {
    return new RadialBrush(size, power, inner, shape);
  }
  /// <summary>
  /// Casts the result of TryAcquire to ILayerState through object. A result of another type throws
  /// InvalidCastException, while null passes through.
  /// </summary>
  public ILayerState ToStatic()
  {
    return (ILayerState)(object)TryAcquire();
  }
  /// <summary>
  /// Subtract builds the same node type with the operands swapped. BrushSerializer's append schema
  /// deserializes through this method.
  /// </summary>
  public ILayerState Merge(ILayerState other)
  {
    return new ReadAccessOperation(this, other);
  }
  /// <summary>
  /// A brush that writes no layers has nothing to normalize and is returned as is. NormalizedBrush
  /// overrides this to return itself, so repeated calls do not nest.
  /// </summary>
  public virtual ILayerState Normalize()
  {
    if (WriteLayers == BufferOptions.None)
    {
      return this;
    }
    return new NormalizedBrush(this);
  }
  public ILayerState Blend
    (ILayerState other, ColorOperation mode = ColorOperation.Normal, ScalarOperation blending = ScalarOperation.Default)
  {
    return new CompositeBrush(this, other, mode, blending);
  }
  /// <summary>
  /// The early return fires only when masking leaves nothing and the brush does write something,
  /// e.g. WriteLayers Coverage with options Texture. A brush whose WriteLayers is None, such as
  /// MaskBrush, still reaches ApplyLayers, with options None, and uses its own layer set there.
  /// </summary>
  public void Paint
    (Painter painter, RenderTarget target, BufferOptions options = BufferOptions.All)
  {
    BufferOptions layers = WriteLayers;
    options &= layers;
    if (options == BufferOptions.None && layers != BufferOptions.None)
    {
      return;
    }
    ApplyLayers(painter, target, options);
    // Invalidation comes after painting and covers only the masked layers.
    target.Invalidate(options);
  }
  /// <summary>
  /// Does nothing by default; BrushWrapper and BrushPair forward it to their children.
  /// </summary>
  [Hook]
  public virtual void Flush()
  {
  }
  /// <summary>
  /// Returns null unless a subclass overrides it.
  /// </summary>
  [Hook]
  public virtual ILayerState Simplify()
  {
    return null;
  }
  /// <summary>
  /// SlopeBrush's constructor takes to before from, so the arguments are passed in that order.
  /// </summary>
  public ILayerState Scale(float from, float to)
  {
    return new SlopeBrush(this, to, from);
  }
  public ILayerState Invert(ILayerState other)
  {
    return new ReadWriteAccessOperation(this, other);
  }
  public virtual ILayerState Overlay(ILayerState other)
  {
    return new WriteAccessOperation(this, other);
  }
  /// <summary>
  /// The canvas is always consumed. It is disposed here when no writable layer remains or limit is
  /// not positive; otherwise the MaskBrush owns it and disposes it on release. The default limit
  /// equals the full-scale sample value that RadialBrush and SlopeBrush write.
  /// </summary>
  public ILayerState Wrap
    (ILayerCanvas canvas, BufferOptions options = BufferOptions.All, int limit = 1073741823)
  {
    options &= WriteLayers;
    if (options == BufferOptions.None || limit <= 0)
    {
      canvas.Dispose();
      return this;
    }
    return new MaskBrush(this, limit, canvas, options);
  }
  public ILayerState Subtract(ILayerState other)
  {
    return new ReadAccessOperation(other, this);
  }

  protected Brush(int width = 0, int height = 0) : base(false)
  {
    this.width = width;
    this.height = height;
  }
  /// <summary>
  /// Each brush implements this. Paint has already intersected options with WriteLayers.
  /// </summary>
  protected abstract void ApplyLayers(Painter painter, RenderTarget target,
    BufferOptions options);
}
/// <summary>
/// Moves pixels between a canvas and a region through a temporary layer of this painter's Height by
/// Width, built with the raster field and the requested options. Each transfer and the temporary
/// layer are disposed in finally blocks, even when a step throws.
/// </summary>
internal sealed class BufferedPaintOperation : Painter
{
  private readonly Raster raster;

  /// <summary>
  /// Runs a transfer between the canvas's static form and the buffer over the whole rectangle, then
  /// clones the buffer into the region.
  /// </summary>
  public override void Draw(ILayerCanvas canvas, HeightmapRegion region, BufferOptions options)
  {
    CubemapRect rect = new CubemapRect(0, 0, Height, Width, Orientation.NegativeZ);
    ILayerCanvas buffer =
      BaseLayer.Create(Height, Width, Visibility.Default).With(raster).With(options);
    try
    {
      CanvasTransfer transfer = CellInfoFactory.CreateTransfer(canvas.ToStatic(), buffer, null);
      try
      {
        transfer.Execute(rect);
      }
      finally
      {
        transfer.Dispose();
      }
      buffer.Clone(rect, options, 1, region, 0, 0, false);
    }
    finally
    {
      buffer.Dispose();
    }
  }
  /// <summary>
  /// Runs the same steps in reverse order: the region is first painted into the buffer, then the
  /// transfer pairs the buffer with the canvas's static form.
  /// </summary>
  public override void Erase(ILayerCanvas canvas, HeightmapRegion region, BufferOptions options)
  {
    CubemapRect rect = new CubemapRect(0, 0, Height, Width, Orientation.NegativeZ);
    ILayerCanvas buffer =
      BaseLayer.Create(Height, Width, Visibility.Default).With(raster).With(options);
    // The buffer must hold the region's pixels before the transfer runs.
    buffer.Paint(rect, region, false, options, 0, 0);
    try
    {
      ILayerCanvas target = canvas.ToStatic();
      CanvasTransfer transfer = CellInfoFactory.CreateTransfer(buffer, target, null);
      try
      {
        transfer.Execute(rect);
      }
      finally
      {
        transfer.Dispose();
      }
    }
    finally
    {
      buffer.Dispose();
    }
  }
}
/// <summary>
/// Does the same two operations without a buffer. Draw clones the canvas over rect into the region;
/// Erase paints the region into the canvas over rect, passing true where the buffered version
/// passes false.
/// </summary>
internal sealed class DirectPaintOperation : Painter
{
  private readonly CubemapRect rect;
  
  public override void Draw(ILayerCanvas canvas, HeightmapRegion region, BufferOptions options)
  {
    canvas.Clone(rect, options, 1, region, 0, 0, false);
  }
  public override void Erase(ILayerCanvas canvas, HeightmapRegion region, BufferOptions options)
  {
    canvas.Paint(rect, region, true, options, 0, 0);
  }
}
/// <summary>
/// After the inner brush paints, collapses each selected layer to one value filled across the whole
/// target.
/// </summary>
internal sealed class NormalizedBrush : BrushWrapper
{
  public override ILayerState Normalize()
  {
    return this;
  }
  protected override void ApplyLayers(Painter painter, RenderTarget target, BufferOptions options)
  {
    inner.Paint(painter, target, options);
    int width = target.Width;
    int height = target.Height;
    IntRaster coverage = target.Canvas.HeightsIfAllocated;
    double factor;
    if (coverage == null)
    {
      // Without a coverage raster every cell weighs the same, so factor is one over the cell
      // count. The long product avoids int overflow on large targets. For a 2×2 target with
      // displacement 4, 8, 12 and 16, factor 0.25 fills every cell with 10.
      factor = 1d / ((long)target.Width * (long)target.Height);
    }
    else
    {
      // With coverage, factor becomes full scale over the coverage total, e.g. four cells at
      // 1073741823 give 0.25. A zero total leaves factor at 0, so Sum returns 0 and every selected
      // layer is filled with 0. Coverage itself is then set to full everywhere.
      factor = Sum(coverage, 1d);
      if (factor != 0d)
      {
        factor = 1.073741823e+09 / factor;
      }
      coverage.FillValue(1073741823, 0, 0, -1, -1, 1);
    }
    if ((options & BufferOptions.Displacement) != 0)
    {
      // The weighted sum is clamped to ±1073741823 before the int cast, then filled everywhere.
      target.Canvas.SlopeGrid.FillValue(MathUtil.Clamp((int)Sum(target.Canvas.SlopeGrid, factor), -1073741823,
        1073741823), 0, 0, -1, -1, 1);
    }
    if ((options & BufferOptions.Elevation) != 0)
    {
      target.Canvas.TintGrid.FillValue(MathUtil.Clamp((int)Sum(target.Canvas.TintGrid, factor), -1073741823,
        1073741823), 0, 0, -1, -1, 1);
    }
    // Sums texture per 16-bit channel in long accumulators over the target's width × height. The
    // sums are scaled by the same factor and packed back into one color.
    if ((options & BufferOptions.Texture) != 0)
    {
      long zero = 0L;
      long red, green, blue;
      long alpha = zero;
      blue = zero;
      green = zero;
      red = zero;
      long[] pixels = target.Canvas.MaskGrid.Samples;
      for (int row = 0; row < height; row++)
      {
        int offset = target.Canvas.Offset(row);
        for (int column = 0; column < width; column++)
        {
          long pixel = pixels[offset + column];
          red += PackedColor.GetRed16(pixel);
          green += PackedColor.GetGreen16(pixel);
          blue += PackedColor.GetBlue16(pixel);
          alpha += PackedColor.GetAlpha16(pixel);
        }
      }
      target.Canvas.MaskGrid.FillValue(PackedColor.FromChannels((int)(red * factor), (int)(green * factor),
        (int)(blue * factor), (int)(alpha * factor)), 0, 0, -1, -1, 1);
    }
  }
  internal NormalizedBrush([Borrowed] ILayerState brush) : base(brush)
  {
  }

  /// <summary>
  /// Adds every sample times factor over Width4 by Height4. A zero factor returns 0 at once.
  /// </summary>
  private static double Sum(IntSampleBuffer buffer, double factor)
  {
    if (factor == 0d)
    {
      return 0d;
    }
    double sum = 0d;
    int[] samples = buffer.Samples;
    for (int row = 0; row < buffer.Height4; row++)
    {
      int offset = buffer.Offset(row);
      for (int column = 0; column < buffer.Width4; column++)
      {
        sum += (samples[offset + column]) * factor;
      }
    }
    return sum;
  }
}
/// <summary>
/// Paints first, then blends second on top using mode and blending. It reports only first's write
/// layers.
/// </summary>
internal sealed class CompositeBrush : BrushPair
{
  private readonly ColorOperation mode;
  private readonly ScalarOperation blending;
  
  public override BufferOptions WriteLayers => first.DefaultFlags;

  protected override void ApplyLayers(Painter painter, RenderTarget target, BufferOptions options)
  {
    // If second touches none of the requested layers, only first paints, with the original
    // options.
    BufferOptions layers = options & second.Options;
    if (layers == BufferOptions.None)
    {
      first.Paint(painter, target, options);
      return;
    }
    options = layers;
    // Second paints into its own derived target. First paints all its layers into the main target
    // before the merge, so second's output is blended over first's for the shared layers, using
    // the main canvas's CurveMap.
    RenderTarget derived = target.Derive(second, BufferOptions.All);
    first.Paint(painter, target, BufferOptions.All);
    second.Paint(painter, derived, options);
    target.Canvas.MergeFrom(derived.Canvas, options, target.Canvas.CurveMap, mode, blending);
  }
  internal CompositeBrush([Borrowed] ILayerState first, [Borrowed] ILayerState second, ColorOperation mode, ScalarOperation blending) : base(first, second)
  {
    this.mode = mode;
    this.blending = blending;
  }
}
/// <summary>
/// Holds the abstract brush schema and one schema for each concrete kind.
/// </summary>
internal sealed class BrushSerializer : ConfiguratorObject<ILayerState>
{
  internal readonly ClassType appendSchema;
  internal readonly ClassType radialSchema;
  internal readonly ClassType slopeSchema;
  private readonly ClassType schema;
  internal readonly ClassType uniformSchema;

  public override ConfigType Schema => schema;

  /// <summary>
  /// Chooses a branch by the reference identity of the record's type. Each branch rebuilds the
  /// brush through the public factory or combinator, and unknown types go to the base class.
  /// </summary>
  protected override ILayerState Deserialize(ConfigValue value)
  {
    ConfigType type = value.ValueType;
    if ((object)type == (object)appendSchema)
    {
      ILayerState first = ReadField(value, "first");
      ILayerState second = ReadField(value, "second");
      return first.Merge(second);
    }
    if ((object)type == (object)radialSchema)
    {
      int size = value.GetInt("size");
      double power = value.GetNumber("power");
      double inner = value.GetNumber("inner");
      double shape = value.GetNumber("shape");
      return Brush.CreateRadial(size, power, inner, shape);
    }
    if ((object)type == (object)slopeSchema)
    {
      ILayerState first = ReadField(value, "first");
      float from = (float)value.GetNumber("from");
      float to = (float)value.GetNumber("to");
      return first.Scale(from, to);
    }
    if ((object)type == (object)uniformSchema)
    {
      Sample sample = Sample.Serializer.ReadField(value, "sample");
      BufferOptions layers = LayerSet.Descriptor.ReadField(value, "layers");
      return Brush.CreateUniform(sample, layers);
    }
    return base.Deserialize(value);
  }
  [Constructor]
  public BrushSerializer()
  {
    // The base schema is built first because every other schema names it as Base, and the append
    // and slope schemas also use it as a field type.
    schema = ClassType.NewBuilder("Tinman.Brush", (TinmanModule)TerrainCacheConfig.Instance).Factory(this).Abstract().Build();
    appendSchema =
      ClassType.NewBuilder("Tinman.Brush.Append", (TinmanModule)TerrainCacheConfig.Instance).Base(schema).Field("first",
      schema, "# != null").Field("second", schema, "# != null").Build();
    // Constraints: size is positive; power is at least 0, default 1; inner lies in [0, 1], default
    // 0; shape is positive, default 2. These defaults match CreateRadial's.
    radialSchema =
      ClassType.NewBuilder("Tinman.Brush.Radial", (TinmanModule)TerrainCacheConfig.Instance).Base(schema).Field("size",
      ConfigType.Number, "# > 0").Field("power", ConfigType.Number, ConfigValue.OneValue, "# >= 0").Field
      ("inner", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0 && # <= 1").Field("shape",
      ConfigType.Number, ConfigValue.NewNumber(2d), "# > 0").Build();
    // From and to must both be positive, but their order is not constrained.
    slopeSchema =
      ClassType.NewBuilder("Tinman.Brush.Slope", (TinmanModule)TerrainCacheConfig.Instance).Base(schema).Field("first",
      schema, "# != null").Field("from", ConfigType.Number, "# > 0").Field("to", ConfigType.Number,
      "# > 0").Build();
    // Layers default to all layers; the sample has no constraint.
    uniformSchema = ClassType.NewBuilder("Tinman.Brush.Uniform", (TinmanModule)TerrainCacheConfig.Instance).Base
      (schema).Field("sample", Sample.Serializer, null).Field("layers", LayerSet.Descriptor,
      LayerSet.Descriptor.ToRecord(BufferOptions.All), null).Build();
  }
  internal static readonly SingletonBase<BrushSerializer> Instance = new DefaultSingleton<BrushSerializer>();
}
/// <summary>
/// Fills each selected layer with the matching field of one sample and reads nothing.
/// </summary>
internal sealed class UniformBrush : Brush
{
  private readonly BufferOptions layers;
  private readonly Sample sample;
  
  public override ConfigValue ToConfig()
  {
    return
      BrushSerializer.Instance.GetInstance().uniformSchema.Prototype().NewInstance().
      SetChild("sample", Sample.Serializer.ToRecord(sample)).SetChild
      ("layers", LayerSet.Descriptor.ToRecord(layers)).
      Resolve(this);
  }
  public override bool IsUniform => true;
  public override BufferOptions ReadLayers => BufferOptions.None;
  public override BufferOptions WriteLayers => layers;
  /// <summary>
  /// Layer mapping: Coverage to Heights, Displacement to SlopeGrid, Elevation to TintGrid, Material
  /// to PackedGrid, Texture to MaskGrid.
  /// </summary>
  protected override void ApplyLayers(Painter painter, RenderTarget target, BufferOptions options)
  {
    if ((options & BufferOptions.Coverage) != 0)
    {
      target.Canvas.Heights.FillValue(sample.Coverage, 0, 0, -1, -1, 1);
    }
    if ((options & BufferOptions.Displacement) != 0)
    {
      target.Canvas.SlopeGrid.FillValue(sample.Displacement, 0, 0, -1, -1, 1);
    }
    if ((options & BufferOptions.Elevation) != 0)
    {
      target.Canvas.TintGrid.FillValue(sample.Elevation, 0, 0, -1, -1, 1);
    }
    if ((options & BufferOptions.Material) != 0)
    {
      target.Canvas.PackedGrid.FillValue(sample.Material, 0, 0, -1, -1, 1);
    }
    if ((options & BufferOptions.Texture) != 0)
    {
      target.Canvas.MaskGrid.FillValue(sample.Texture, 0, 0, -1, -1, 1);
    }
  }
  internal UniformBrush(Sample sample, BufferOptions layers) : base(0, 0)
  {
    this.sample = sample;
    this.layers = layers;
  }
}
/// <summary>
/// Writes a radial falloff into Coverage only.
/// </summary>
internal sealed class RadialBrush : Brush
{
  private readonly double inner;
  private readonly double power;
  private readonly double shape;
  private readonly double inverseShape;

  public override ConfigValue ToConfig()
  {
    return
      BrushSerializer.Instance.GetInstance().radialSchema.Prototype().NewInstance().
      SetLong("size", (long)Width).SetNumber("power", power).SetNumber("inner", inner).SetNumber
      ("shape", shape).Resolve(this);
  }
  public override bool IsUniform => true;
  public override BufferOptions ReadLayers => BufferOptions.None;
  public override BufferOptions WriteLayers => BufferOptions.Coverage;
  /// <summary>
  /// Computes the top-left quadrant and mirrors each value into the other three quadrants.
  /// </summary>
  protected override void ApplyLayers(Painter painter, RenderTarget target, BufferOptions options)
  {
    IntRaster heights = target.Canvas.Heights;
    int[] samples = heights.Samples;
    int size = MathUtil.Min(heights.Width4, heights.Height4);
    // Radius is measured from the center of a size×size square. For a 5×5 raster, radius is 2 and
    // halfWidth and halfHeight are 3, so the middle row and column get the same value written
    // twice.
    double radius = 0.5d * (size - 1);
    int halfWidth = heights.Width4 + 1 >> 1;
    int halfHeight = heights.Height4 + 1 >> 1;
    int mirrorRow = heights.RowStride * (heights.Height4 - 1);
    // Inner widens the solid core: with inner 0.5, scale is 2, so any cell within half the radius
    // clamps to 1.
    double scale = 1d / (1d - inner);
    for (int row = 0; row < halfHeight; row++)
    {
      int left = heights.Offset(row);
      int right = heights.Offset(heights.Width4 - 1, row);
      for (int column = 0; column < halfWidth; column++)
      {
        double dx = MathUtil.Abs((double)column - radius);
        double dy = MathUtil.Abs((double)row - radius);
        // Shape is the exponent of the distance norm, and 2 gives a circle. Its inverse is cached
        // in the constructor.
        double distance =
          MathUtil.Pow(MathUtil.Pow(dx, shape) + MathUtil.Pow(dy, shape), inverseShape);
        // At the center the distance is 0, so value is 1, stored as 1073741823. At a corner of a
        // 5×5 raster with shape 2, the distance is √8 ≈ 2.83, which exceeds the radius, so value
        // clamps to 0.
        double value = MathUtil.Clamp(scale * (1d - distance / radius), 0d, 1d);
        // Power 0 selects SmoothStep instead of a power curve; power 1 keeps the linear ramp.
        if (power == 0d)
        {
          value = MathUtil.SmoothStep(value);
        }
        else if (power != 1d)
        {
          value = MathUtil.Pow(value, power);
        }
        int sample = MathUtil.Clamp((int)(value * 1.073741823e+09 + 0.5d), 0,
          1073741823);
        // Writes the cell, its horizontal mirror and the vertical mirrors of both; left and right
        // then step toward the center.
        samples[mirrorRow + left] = sample;
        samples[mirrorRow + right] = sample;
        samples[left++] = sample;
        samples[right--] = sample;
      }
      // Each step down one row moves the mirrored row up one, so the gap between them shrinks by
      // two strides.
      mirrorRow -= heights.RowStride * 2;
    }
  }

  internal RadialBrush(int size, double power, double inner, double shape) : base(size, size)
  {
    this.power = power;
    this.inner = inner;
    this.shape = shape;
    inverseShape = 1d / shape;
  }
}
/// <summary>
/// Turns the target's normals into coverage. Slope equal to from maps to 0 and slope equal to to
/// maps to 1 before SmoothStep. With from 0.2 and to 0.6, scale is 2.5, so slope 0.4 gives 0.5.
/// When to is below from, scale is negative and the ramp runs the other way.
/// </summary>
internal sealed class SlopeBrush : BrushWrapper
{
  private readonly float to;
  private readonly float scale;
  private readonly float from;

  public override ConfigValue ToConfig()
  {
    return
      BrushSerializer.Instance.GetInstance().slopeSchema.Prototype().NewInstance().
      SetConfigured("first", inner).SetFloat("from", from).SetFloat("to", to).
      Resolve(this);
  }
  public override BufferOptions WriteLayers => BufferOptions.Coverage;
  /// <summary>
  /// Reads only target.Normals; the inner brush serves configuration, flags and disposal.
  /// </summary>
  protected override void ApplyLayers(Painter painter, RenderTarget target, BufferOptions options)
  {
    HeightmapRegion region = target.Canvas;
    int width, height;
    EdgeAngleLayer normals = target.Normals;
    float[] slopes = normals.Samples;
    int[] values;
    IntRaster heights = target.Canvas.Heights;
    values = heights.Samples;
    width = region.Width;
    {
      height = region.Height;
      for (int row = 0; row < height; row++)
      {
        int source = normals.Offset(row);
        int destination = heights.Offset(row);
        for (int column = 0; column < width; column++)
        {
          int value = (int)MathUtil.Clamp
            (MathUtil.SmoothStep(MathUtil.Clamp(((double)slopes[source++] - (double)from) * scale,
              0d, 1d)) * 1.073741823e+09, 0d, 1.073741823e+09);
          values[destination++] = value;
        }
      }
    }
  }
  internal SlopeBrush([Borrowed] ILayerState brush, float to, float from) : base(brush)
  {
    this.from = from;
    this.to = to;
    // Scale is precomputed so each cell needs one multiply.
    scale = 1f / (to - from);
  }
}
/// <summary>
/// Paints its inner brush for a fixed layer set, multiplies the result by limit, and passes the
/// region to the painter's Erase with the owned canvas. Because WriteLayers is None, Paint always
/// reaches ApplyLayers, which ignores options and uses layers.
/// </summary>
internal sealed class MaskBrush : BrushWrapper
{
  [Borrowed]
  private ILayerCanvas canvas;
  private readonly BufferOptions layers;
  private readonly int limit;
  
  public override BufferOptions ReadLayers => (inner.Flags | layers);
  public override BufferOptions WriteLayers => BufferOptions.None;
  /// <summary>
  /// Disposes the owned canvas once and nulls it before the base release disposes the inner brush.
  /// </summary>
  protected override void ReleaseResources()
  {
    if (canvas != null)
    {
      canvas.Dispose();
      canvas = null;
    }
    base.ReleaseResources();
  }
  protected override void ApplyLayers(Painter painter, RenderTarget target, BufferOptions options)
  {
    inner.Paint(painter, target, layers);
    target.Canvas.MultiplyScalar(limit, layers);
    painter.Erase(canvas, target.Canvas, layers);
  }
  internal MaskBrush([Borrowed] ILayerState brush, int limit, [Borrowed] ILayerCanvas canvas, BufferOptions layers) : base(brush)
  {
    this.limit = limit;
    this.canvas = canvas;
    this.layers = layers;
  }
}
/// <summary>
/// Base for brushes with one child. Layer flags and uniformity come from the child, Flush is
/// forwarded to it, and it is disposed on release; Width and Height are 0.
/// </summary>
internal abstract class BrushWrapper : Brush
{
  [Borrowed]
  protected ILayerState inner;
  public override bool IsUniform => inner.IsHidden;
  public override BufferOptions ReadLayers => inner.Flags;
  public override BufferOptions WriteLayers => inner.DefaultFlags;
  public override void Flush()
  {
    inner.Flush();
  }

  protected BrushWrapper([Borrowed] ILayerState brush) : base(0, 0)
  {
    inner = brush;
  }
  /// <summary>
  /// Nulling the field after Dispose makes a second release skip the child.
  /// </summary>
  protected override void ReleaseResources()
  {
    if (inner != null)
    {
      inner.Dispose();
      inner = null;
    }
    base.ReleaseResources();
  }
}
/// <summary>
/// Base for brushes with two children. Read and write layers are unions of both, and IsUniform
/// needs both children hidden.
/// </summary>
internal abstract class BrushPair : Brush
{
  [Borrowed]
  protected ILayerState first;
  [Borrowed]
  protected ILayerState second;
  public override bool IsUniform => first.IsHidden && second.IsHidden;
  public override BufferOptions ReadLayers => first.Flags | second.Flags;
  public override BufferOptions WriteLayers => first.DefaultFlags | second.DefaultFlags;
  public override void Flush()
  {
    first.Flush();
    second.Flush();
  }
  protected BrushPair([Borrowed] ILayerState first, [Borrowed] ILayerState second) : base(0, 0)
  {
    this.first = first;
    this.second = second;
  }
  /// <summary>
  /// First is disposed before second; each field is nulled so a later release skips it.
  /// </summary>
  protected override void ReleaseResources()
  {
    if (first != null)
    {
      first.Dispose();
      first = null;
    }
    if (second != null)
    {
      second.Dispose();
      second = null;
    }
    base.ReleaseResources();
  }
}
