internal abstract partial class ImageNodeBase : DisposableBase, IMutableMeasurement, ISelfFactory<IMutableMeasurement>, IMeasurement, ErrorContext, ISourced, ILayerInfo, IFactory, IDescribable, IAcquirable<IMutableMeasurement>, Disposable, IDisposableResource, System.IDisposable {
    /// <summary>
    /// Axes passed to every node the factory methods below create, so each wrapper shares this
    /// node's buffering and ordering settings; NeedsBuffer and ReadsInOrder test its bits.
    /// </summary>
    protected readonly Axes flags;
    public abstract Visibility Coverage { get; }
    public abstract double Scale2 { get; }
    public abstract Raster Transform { get; set; }
    public abstract bool HasAlpha { get; }
    public abstract int Height { get; }
    public abstract ImageDefaults Format { get; }
    public abstract BufferOptions EdgeMode { get; }
    public abstract RasterGridPosition ColorModel { get; }
    public abstract double Offset { get; }
    public abstract FilePath Region { get; }
    public abstract RenderFlags2 Traits { get; }
    public abstract ColorMapping Encoding { get; }
    public abstract int Channels { get; }
    public abstract Interval Lookup { get; }
    public abstract int Width { get; }
    /// <summary>
    /// The abstract members are supplied by concrete nodes; the helpers below build on Width,
    /// Height, Coverage and Transform, and on the Count, Precision and Render values of
    /// IMeasurement.
    /// </summary>
    public abstract ColorBuffer Resolve();
    public abstract int IndexOf(AudioChunk chunk);
    public abstract void Reset();
    public abstract Interval Measure();
    public abstract IMutableMeasurement CreateTagged(Visibility visibility);
    public abstract IMutableMeasurement CreateFromScale(double scale);
    public abstract IMutableMeasurement CreateFromSource(Raster raster);
    public abstract IMutableMeasurement CreateWithFlags(BufferOptions options, RenderFlags2 traits = RenderFlags2.None);
    public abstract IMutableMeasurement CreateFromRatio(double ratio);
    public abstract IMutableMeasurement WithColorMapping(ColorMapping mapping, bool reset = false);
    public abstract IMutableMeasurement CreateFromUnit(Interval interval);
    public abstract void Resize(int rows);
    public abstract void Execute(ErrorCollector errors);

    /// <summary>
    /// Serialization is handed to the shared ImageNodeConfigurator default, which turns this node
    /// into a ConfigValue.
    /// </summary>
    public ConfigValue ToConfig()
    {
        return ImageNodeConfigurator.Default.ToValue(this);
    }

    /// <summary>
    /// Casts the result of TryAcquire to IMutableMeasurement; a null result stays null, and a
    /// result of another type makes the cast throw.
    /// </summary>
    public IMutableMeasurement Materialize()
    {
        return (IMutableMeasurement) this.TryAcquire();
    }

    /// <summary>
    /// Wraps this node in a LevelRemap that adjusts each pixel by brightness and saturation; the
    /// wrapper disposes this node when its own resources are released.
    /// </summary>
    public virtual IMutableMeasurement CreateFromCount(int brightness, int saturation)
    {
        return new LevelRemap(this.flags, this, brightness, saturation);
    }

    /// <summary>
    /// Wraps this node in ClampedAlpha, which clears pixels whose alpha is at or below its
    /// threshold; ClampedAlpha overrides this method to return itself, so clamping does not stack.
    /// </summary>
    public virtual IMutableMeasurement CreateDefault()
    {
        return new ClampedAlpha(this.flags, this);
    }

    /// <summary>
    /// Base version puts this node behind a BackgroundReaderImage, which reads rows on a job into a
    /// 32-row queue; nodes that forward CreateBlank to their sources push this wrapping down to the
    /// leaves.
    /// </summary>
    public virtual IMutableMeasurement CreateBlank()
    {
        return new BackgroundReaderImage(this.flags, this);
    }

    /// <summary>
    /// Extract mode of ChannelMix: each output pixel becomes a gray value taken from the given
    /// channel of this image.
    /// </summary>
    public virtual IMutableMeasurement ExtractChannel(ElementKind channel)
    {
        return new ChannelMix(this.flags, this, channel, null, true);
    }

    /// <summary>
    /// A rectangle equal to the whole image, e.g. (0, 0, Width, Height), returns this node
    /// unchanged; any other rectangle goes through RowSelect, which copies columns from x and skips
    /// y leading rows.
    /// </summary>
    public virtual IMutableMeasurement CreateRect(int x, int y, int width, int height)
    {
        if (x == 0 && y == 0 && width == this.Width && height == this.Height) {
            return this;
        }
        return new RowSelect(this.flags, this, x, y, width, height);
    }

    /// <summary>
    /// Color and tolerance are passed unchanged to ChromaKeyFilter; the defaults are whatever the
    /// caller leaves in place.
    /// </summary>
    public virtual IMutableMeasurement CreateFromTicks(long color = -281474976710656L, int tolerance = 1)
    {
        return new ChromaKeyFilter(this.flags, this, color, tolerance);
    }

    /// <summary>
    /// Void asks for no channel, so the curve is skipped and this node is returned; any other
    /// channel wraps the node in a ToneCurve for that curve string.
    /// </summary>
    public IMutableMeasurement CreateFromName(string curve, ElementKind channel = ElementKind.Intensity)
    {
        if (channel == ElementKind.Void) {
            return this;
        }
        return new ToneCurve(this.flags, this, curve, channel);
    }

    /// <summary>
    /// Inject mode without a target: ChannelMix turns each pixel's intensity into a zero gray pixel
    /// with only the given channel set.
    /// </summary>
    public virtual IMutableMeasurement InjectChannel(ElementKind channel)
    {
        return new ChannelMix(this.flags, this, channel, null, false);
    }

    /// <summary>
    /// Inject mode with a target: the target supplies the base pixels and this image's intensity is
    /// written into the given channel of each non-empty target pixel.
    /// </summary>
    public virtual IMutableMeasurement InjectChannel(ElementKind channel, IMutableMeasurement target)
    {
        return new ChannelMix(this.flags, this, channel, target, false);
    }

    /// <summary>
    /// Builds four invert switches from one channel: Intensity turns on red, green and blue; Alpha
    /// turns on alpha alone; Red gives (true, false, false, false). Void returns this node.
    /// </summary>
    public virtual IMutableMeasurement CreateFromKind(ElementKind channel)
    {
        if (channel == ElementKind.Void) {
            return this;
        }
        return new InvertChannelsReader(this.flags, this, channel == ElementKind.Red || channel == ElementKind.Intensity, channel == ElementKind.Green || channel == ElementKind.Intensity, channel == ElementKind.Blue || channel == ElementKind.Intensity, channel == ElementKind.Alpha);
    }

    /// <summary>
    /// Blends this node with other through BlendReader using the given mode; both inputs are handed
    /// to the reader.
    /// </summary>
    public virtual IMutableMeasurement Merge(IMutableMeasurement other, ColorOperation mode)
    {
        return new BlendReader(this.flags, this, other, mode);
    }

    /// <summary>
    /// A pad amount of zero changes nothing, so this node is returned; any other amount, negative
    /// included, goes to PadReader.
    /// </summary>
    public virtual IMutableMeasurement CreateSized(int amount = 1)
    {
        if (amount == 0) {
            return this;
        }
        return new PadReader(this.flags, this, amount);
    }

    /// <summary>
    /// Resamples each axis on its own, shrink filters first and grow filters after; e.g. 100x50 to
    /// 80x60 applies BoxBlurFilter to width 80, then CubicResampleFilter to height 60. Equal size
    /// returns this node.
    /// </summary>
    public virtual IMutableMeasurement CreateGrid(int width, int height, Alignment2 alignment = Alignment2.Default)
    {
        if (width == this.Width && height == this.Height) {
            return this;
        }
        bool shrinkX = width < this.Width;
        bool growX;
        bool shrinkY = height < this.Height;
        growX = width > this.Width;
        bool growY = height > this.Height;
        IMutableMeasurement result = this;
        if (shrinkX) {
            result = new BoxBlurFilter(this.flags, result, width);
        }
        if (shrinkY) {
            result = new AverageShrinkFilter(this.flags, result, height);
        }
        if (growX) {
            result = new ErrorDiffusionFilter(this.flags, result, width, alignment);
        }
        if (growY) {
            result = new CubicResampleFilter(this.flags, result, height, alignment);
        }
        // A transform has to be rescaled so output pixels still map to the same places. Area
        // coverage uses the size ratio (100 to 50 gives 2); Point coverage uses the ratio of
        // end-pixel spans ((101 - 1) / (51 - 1) gives 2).
        if (this.Transform != null) {
            var coverage = this.Coverage;
            double scaleX = coverage == Visibility.Area ? ((double) this.Width) / ((double) width) : (this.Width - 1) / (width - (double) 1f);
            double scaleY = coverage == Visibility.Area ? ((double) this.Height) / ((double) height) : (this.Height - 1) / (height - (double) 1f);
            // The scaled transform is applied to the resampled result through CreateFromSource,
            // not to this node, so the filters' output carries the new mapping.
            result = result.CreateFromSource(this.Transform.Scale(scaleX, scaleY));
        }
        return result;
    }

    /// <summary>
    /// Stacks a horizontal grow filter then a vertical one, both aimed at this node's own Count and
    /// Precision with default alignment; the filters are built even when the sizes already match.
    /// </summary>
    public IMutableMeasurement CreateNew()
    {
        return new CubicResampleFilter(this.flags, new ErrorDiffusionFilter(this.flags, this, (((IMeasurement) this).Count), Alignment2.Default), (((IMeasurement) this).Precision), Alignment2.Default);
    }

    /// <summary>
    /// Matching coverage returns this node. Point coverage wraps it in DownsampleFilter with the
    /// exact flag, Area in AveragingTile; any other value is reported as an unknown PixelCoverage
    /// item and null is returned.
    /// </summary>
    public virtual IMutableMeasurement CreateTaggedOrDefault(Visibility coverage, bool exact = false)
    {
        if (this.Coverage == coverage) {
            return this;
        }
        IMutableMeasurement result;
        if (coverage == Visibility.Point) {
            result = new DownsampleFilter(this.flags, this, exact);
        }
        else if (coverage == Visibility.Area) {
            result = new AveragingTile(this.flags, this);
        }
        else {
            TinmanException.ReportUnknownItem("ImageReaderBase.ToCoverage", "PixelCoverage", (int) coverage);
            return null;
        }
        return result;
    }

    /// <summary>
    /// Nodes allocate their row buffers and background jobs only when the Buffered bit is set;
    /// without it their ReadRows have nothing to read into.
    /// </summary>
    protected bool NeedsBuffer {
        get { return 0 != (this.flags & Axes.Buffered); }
    }

    protected bool ReadsInOrder {
        get { return 0 != (this.flags & Axes.Sequential); }
    }

    /// <summary>
    /// Passes false to DisposableBase and stores the flags before any derived constructor reads
    /// NeedsBuffer.
    /// </summary>
    protected ImageNodeBase(Axes flags) : base(false)
    {
        this.flags = flags;
    }
}

/// <summary>
/// A node with no input: reading rows and discarding rows do nothing, so every row is left as the
/// caller's buffer held it. Built with Axes.None, so NeedsBuffer is false.
/// </summary>
internal sealed class ConstantImageNode : ChannelNode {
    protected override void ReadRows(int rowIndex, AudioChunk target)
    {
    }

    protected override void DiscardRows(int count)
    {
    }

    /// <summary>
    /// Size, traits, color mapping and scale go through the base setters; format and region are
    /// written straight to the base fields.
    /// </summary>
    internal ConstantImageNode(int width, int height, RenderFlags2 traits, ImageDefaults format, FilePath region, ColorMapping mapping, double scale) : base(Axes.None)
    {
        this.SetDimensions(width, height, traits);
        this.SetColorMapping(mapping, false);
        this.SetScale(scale);
        this.format = format;
        this.region = region;
    }
}

internal abstract partial class ImageWriterBase : DisposableBase, IApplicable, Disposable, IDisposableResource, System.IDisposable, IFactory {
    public abstract ConfigValue ToConfig();
    public abstract bool IsFinished { get; }
    /// <summary>
    /// Writes a whole image; progress may be null.
    /// </summary>
    public abstract void Apply(IMutableMeasurement image, IProgress progress = null);

    /// <summary>
    /// Binder for writer configurations, taken from the ImageWriterFactory singleton.
    /// </summary>
    public static IBinder<IApplicable> Registry {
        get { return ImageWriterFactory.Instance.GetInstance(); }
    }

    private int priority;
    /// <summary>
    /// Stores the value returned by MathUtil.ClampToInt for the given value.
    /// </summary>
    public int Priority2 {
        get { return this.priority; }
        set { this.priority = MathUtil.ClampToInt(value); }
    }

    protected ImageWriterBase() : base(false)
    {
    }
}

/// <summary>
/// Config factory for image writers: one abstract writer schema with path and srgb fields, plus
/// BMP, PXB and TGA subtypes that add nothing, each mapped to an image format when deserialized.
/// </summary>
internal sealed class ImageWriterFactory : ConfiguratorObject<IApplicable> {
    internal static readonly SingletonBase<ImageWriterFactory> Instance = new DefaultSingleton<ImageWriterFactory>();
    internal readonly ClassType BmpSchema;
    internal readonly ClassType PxbSchema;
    internal readonly ClassType TgaSchema;
    private readonly ClassType writerSchema;
    public override ConfigType Schema {
        get { return this.writerSchema; }
    }

    /// <summary>
    /// The value's type is compared by reference with each subtype schema to pick a format; no
    /// match falls back to the base deserializer. A match builds the writer from the format and the
    /// "path" field.
    /// </summary>
    protected override IApplicable Deserialize(ConfigValue config)
    {
        ImageDefaults format;
        FilePath path = config.GetPath("path", false);
        if (object.ReferenceEquals(config.ValueType, this.BmpSchema)) {
            format = ImageDefaults.Bmp;
        }
        else {
            if (object.ReferenceEquals(config.ValueType, this.PxbSchema)) {
                format = ImageDefaults.Pxb;
            }
            else {
                if (object.ReferenceEquals(config.ValueType, this.TgaSchema)) {
                    format = ImageDefaults.Tga;
                }
                else {
                    format = null;
                }
            }
        }
        if (format == null) {
            return base.Deserialize(config);
        }
        IApplicable writer = format.CreateWriter(path);
        // The "srgb" integer from the configuration is assigned to the writer's Priority.
        writer.Priority = config.GetInt("srgb");
        return writer;
    }

    [Constructor]
    public ImageWriterFactory() : base()
    {
        // The abstract schema has to exist first because each subtype names it as its base; "path"
        // carries the non-null rule "# != null", and "srgb" defaults to ConfigValue.ZeroValue.
        this.writerSchema = ClassType.NewBuilder("Tinman.Image.Writer", TerrainCacheConfig.Instance).Abstract().Factory(this).Field("path", ConfigType.Path, "# != null").Field("srgb", ConfigType.Integer, ConfigValue.ZeroValue, null).Build();
        this.BmpSchema = ClassType.NewBuilder("Tinman.Image.Writer.BMP", TerrainCacheConfig.Instance).Base(this.writerSchema).Build();
        this.PxbSchema = ClassType.NewBuilder("Tinman.Image.Writer.PXB", TerrainCacheConfig.Instance).Base(this.writerSchema).Build();
        this.TgaSchema = ClassType.NewBuilder("Tinman.Image.Writer.TGA", TerrainCacheConfig.Instance).Base(this.writerSchema).Build();
    }
}

/// <summary>
/// Operation that streams one image value through a writer: it builds a reader from the image and
/// hands it to the writer along with progress reporting.
/// </summary>
internal sealed class ImageWriteTask : Operation {
    /// <summary>
    /// True only when sequential reading was asked for and the writer reports IsLocked.
    /// </summary>
    private readonly bool sequential;
    private IUnitValue image;
    [Borrowed]
    private IMutableMeasurement reader;
    [Borrowed]
    private IApplicable writer;

    public static IBinder<Drawing> Factory {
        get { return ImageWriteFactory.Instance.GetInstance(); }
    }

    /// <summary>
    /// Rebuilds the configuration from the stored image and writer, then resolves it against this
    /// task.
    /// </summary>
    public override ConfigValue ToConfig()
    {
        return ImageWriteFactory.Instance.GetInstance().Schema.CreateTemplate().NewInstance().SetConfigured("image", (IFactory) this.image).SetConfigured("writer", (IFactory) this.writer).Resolve(this);
    }

    public override string Name {
        get { return "ImageWriter"; }
    }

    /// <summary>
    /// Disposes the reader and writer it holds and drops the image reference before the base
    /// release runs; fields are nulled so a second release does nothing.
    /// </summary>
    protected override void ReleaseResources()
    {
        if (this.reader != null) {
            this.reader.Dispose();
            this.reader = null;
        }
        if (this.writer != null) {
            this.writer.Dispose();
            this.writer = null;
        }
        this.image = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Normalizes with Buffered, adding Sequential when the sequential flag is set, then calls
    /// CreateBlank so rows can be produced in the background while the writer consumes them.
    /// </summary>
    protected override void RunCore(IProgress progress)
    {
        this.reader = this.image.Normalize((this.sequential ? Axes.Buffered | Axes.Sequential : Axes.Buffered)).CreateBlank();
        // Total work is pixel count; the product is taken in long so a 50000 x 50000 image (2.5
        // billion) does not overflow int.
        progress.SetTotal(((long) this.reader.Count) * ((long) this.reader.Precision));
        this.writer.Apply(this.reader.Materialize(), progress);
    }

    /// <summary>
    /// The writer must be non-null here, because IsLocked is read before it is stored.
    /// </summary>
    internal ImageWriteTask(IUnitValue image, bool sequential, [Borrowed] IApplicable writer) : base()
    {
        this.image = image;
        this.sequential = sequential && writer.IsLocked;
        this.writer = writer;
    }
}

/// <summary>
/// Config factory for the "Tinman.Image.Write" operation, which pairs an image value with a writer.
/// </summary>
internal sealed class ImageWriteFactory : ConfiguratorObject<Drawing> {
    internal static readonly SingletonBase<ImageWriteFactory> Instance = new DefaultSingleton<ImageWriteFactory>();
    private readonly ClassType schema;
    public override ConfigType Schema {
        get { return this.schema; }
    }

    /// <summary>
    /// Only the exact write schema is handled here: image and writer are bound from their fields
    /// and joined by image.Convert(writer, true). Anything else goes to the base deserializer.
    /// </summary>
    protected override Drawing Deserialize(ConfigValue config)
    {
        if (object.ReferenceEquals(config.ValueType, this.schema)) {
            IUnitValue image = ImageValue.Registry.Bind(config, "image");
            IApplicable writer = ImageWriterBase.Registry.Bind(config, "writer");
            return image.Convert(writer, true);
        }
        return base.Deserialize(config);
    }

    [Constructor]
    public ImageWriteFactory() : base()
    {
        // Derives from the Operation registry; image and writer fields are both bound through
        // their registries and must be non-null.
        this.schema = ClassType.NewBuilder("Tinman.Image.Write", TerrainCacheConfig.Instance).Base(Operation.Registry).Factory(this).Field("image", ImageValue.Registry, "# != null").Field("writer", ImageWriterBase.Registry, "# != null").Build();
    }
}

/// <summary>
/// Image value that applies brightness and saturation to its source; it turns into a node through
/// the source node's CreateFromCount and serializes as the adjust operation.
/// </summary>
internal sealed class ColorAdjustment : ImageValueDecorator {
    private readonly int brightness;
    private readonly int saturation;

    /// <summary>
    /// The hash mixes a fixed constant into the base hash, not brightness or saturation, so
    /// adjustments that differ only in those values share a hash and IsSameAs tells them apart.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCodeCombiner.MixInt(base.GetHashCode(), 703584786);
    }

    /// <summary>
    /// Equal only to another ColorAdjustment with the same brightness and saturation whose base
    /// comparison also matches.
    /// </summary>
    protected override bool IsSameAs(ImageValue other)
    {
        ColorAdjustment adjustment;
        if ((adjustment = other as ColorAdjustment) == null) {
            return false;
        }
        return this.brightness == adjustment.brightness && this.saturation == adjustment.saturation && base.IsSameAs(other);
    }

    /// <summary>
    /// The source is normalized with the same axes first, so the new node gets the caller's
    /// buffering flags.
    /// </summary>
    protected override IMutableMeasurement Realize(Axes axes)
    {
        return ((ISelfFactory<IMutableMeasurement>) this.source.Normalize(axes)).CreateFromCount(this.brightness, this.saturation);
    }

    protected override ConfigValue BuildConfig()
    {
        return ImageOperations.Factory.GetInstance().AdjustOp.CreateTemplate().NewInstance().SetConfigured("image", (IFactory) this.source).SetLong("brightness", this.brightness).SetLong("saturation", this.saturation);
    }

    /// <summary>
    /// The defaults (no source, zero brightness, zero saturation) are passed straight to the
    /// fields.
    /// </summary>
    internal ColorAdjustment(IUnitValue source = null, int brightness = 0, int saturation = 0) : base(source)
    {
        this.brightness = brightness;
        this.saturation = saturation;
    }
}

/// <summary>
/// Node that reads one source row per call and rewrites each non-empty pixel with
/// PackedColor.AdjustChannels using fixed brightness and saturation.
/// </summary>
internal sealed class LevelRemap : ChannelNode {
    private readonly int brightness;
    [Borrowed]
    private IMutableMeasurement source;
    private readonly int saturation;
    private AudioChunk rowBuffer;

    /// <summary>
    /// Background wrapping is pushed to the source and this node returns itself, so the per-pixel
    /// adjustment runs on the reading thread while the source may fill rows in the background.
    /// </summary>
    public override IMutableMeasurement CreateBlank()
    {
        this.source = this.source.CreateBlank();
        return this;
    }

    protected override void ReleaseResources()
    {
        if (this.source != null) {
            this.source.Dispose();
            this.source = null;
        }
        this.rowBuffer = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Each call pulls exactly one source row into rowBuffer, so source and output advance in step.
    /// rowBuffer exists only when the node was built with Axes.Buffered.
    /// </summary>
    protected override void ReadRows(int rowIndex, AudioChunk target)
    {
        this.source.IndexOf(this.rowBuffer);
        {
            int next = 0;
            int count = this.rowWidth;
            while (next < count) {
                int index = next++;
                // Empty source pixels stay empty instead of being adjusted.
                if (this.rowBuffer.IsEmpty(index)) {
                    target.Clear(index);
                }
                else {
                    target.SetColor(index, PackedColor.AdjustChannels(this.rowBuffer.GetColor(index, ((long) (-1))), this.brightness, this.saturation));
                }
            }
        }
        // FinishRow is called after the whole row is written.
        this.FinishRow(target);
    }

    /// <summary>
    /// Skipped rows are passed to the source so its position matches this node's.
    /// </summary>
    protected override void DiscardRows(int count)
    {
        this.source.Resize(count);
    }

    /// <summary>
    /// Coverage, transform, buffer options, metadata, mode and size all come from the source; the
    /// traits gain Adjusted.
    /// </summary>
    internal LevelRemap(Axes flags, [Borrowed] IMutableMeasurement source, int brightness, int saturation) : base(flags)
    {
        this.source = source;
        this.brightness = brightness;
        this.saturation = saturation;
        this.InheritCoverage(((IMeasurement) source), null);
        this.InheritTransform(((IMeasurement) source), null);
        this.InheritBufferOptions(((IMeasurement) source), null);
        this.InheritMetadata(((IMeasurement) source));
        this.SetMode(source.Mode);
        this.SetDimensions(source.Count, source.Precision, source.Render | RenderFlags2.Adjusted);
        if (!this.NeedsBuffer) {
            return;
        }
        this.rowBuffer = AudioChunk.Create(((IMeasurement) source));
    }
}

/// <summary>
/// Image value that clamps alpha by wrapping its realized source in ClampedAlpha; asking it to
/// clamp again returns the same value.
/// </summary>
internal sealed class ImageAsSource : ImageValueDecorator {
    public override IUnitValue ClampAlpha()
    {
        return this;
    }

    public override int GetHashCode()
    {
        return HashCodeCombiner.MixInt(base.GetHashCode(), 443239840);
    }

    /// <summary>
    /// The axes go both to the source's normalization and to the new ClampedAlpha node.
    /// </summary>
    protected override IMutableMeasurement Realize(Axes axes)
    {
        return new ClampedAlpha(axes, this.source.Normalize(axes));
    }

    protected override ConfigValue BuildConfig()
    {
        return ImageOperations.Factory.GetInstance().AlphaToCoverageOp.CreateTemplate().NewInstance().SetConfigured("image", (IFactory) this.source);
    }

    internal ImageAsSource(IUnitValue source) : base(source)
    {
    }
}

/// <summary>
/// Node that copies source pixels through unchanged, but clears any pixel that is empty or whose
/// alpha is at or below a fixed threshold.
/// </summary>
internal sealed class ClampedAlpha : ChannelNode {
    [Borrowed]
    private IMutableMeasurement source;
    private AudioChunk rowBuffer;
    public override IMutableMeasurement CreateDefault()
    {
        return this;
    }

    public override IMutableMeasurement CreateBlank()
    {
        this.source = this.source.CreateBlank();
        return this;
    }

    protected override void ReleaseResources()
    {
        if (this.source != null) {
            this.source.Dispose();
            this.source = null;
        }
        this.rowBuffer = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// One source row is read per call into rowBuffer, which exists only when the Buffered flag was
    /// set.
    /// </summary>
    protected override void ReadRows(int rowIndex, AudioChunk target)
    {
        this.source.IndexOf(this.rowBuffer);
        {
            int next = 0;
            int count = this.rowWidth;
            while (next < count) {
                int index = next++;
                // Pixels above the threshold are copied one at a time at the same index; all
                // others are cleared.
                if (this.rowBuffer.IsEmpty(index) || this.rowBuffer.GetAlpha(index) <= 8388607) {
                    target.Clear(index);
                }
                else {
                    this.rowBuffer.CopyTo(index, target, index, 1);
                }
            }
        }
        this.FinishRow(target);
    }

    protected override void DiscardRows(int count)
    {
        this.source.Resize(count);
    }

    internal ClampedAlpha(Axes flags, [Borrowed] IMutableMeasurement source) : base(flags)
    {
        this.source = source;
        this.InheritCoverage(((IMeasurement) source), null);
        this.InheritTransform(((IMeasurement) source), null);
        this.InheritBufferOptions(((IMeasurement) source), null);
        this.InheritMetadata(((IMeasurement) source));
        this.SetMode(source.Mode);
        // After clamping, the node's traits drop Translucent.
        this.SetDimensions(source.Count, source.Precision, source.Render & ~RenderFlags2.Translucent);
        if (!this.NeedsBuffer) {
            return;
        }
        this.rowBuffer = AudioChunk.Create(((IMeasurement) source));
    }
}

/// <summary>
/// Pass-through image value: it realizes as the source's node behind CreateBlank and serializes
/// exactly as the source does, so it leaves no trace in configurations.
/// </summary>
internal sealed class ImageIdentity : ImageValueDecorator {
    /// <summary>
    /// Reopening returns this same value.
    /// </summary>
    public override IUnitValue Reopen()
    {
        return this;
    }

    /// <summary>
    /// Equal to a value its source equals, or to another ImageIdentity whose base comparison
    /// matches.
    /// </summary>
    protected override bool IsSameAs(ImageValue other)
    {
        return this.source.Equals(((IUnitValue) other)) || other is ImageIdentity && base.IsSameAs(other);
    }

    protected override IMutableMeasurement Realize(Axes axes)
    {
        return this.source.Normalize(axes).CreateBlank();
    }

    protected override ConfigValue BuildConfig()
    {
        return this.source.ToConfig();
    }

    internal ImageIdentity(IUnitValue source) : base(source)
    {
    }
}

/// <summary>
/// Row prefetcher: a job runs Execute on another thread and fills a ring of 32 row buffers through
/// SlotQueue, while ReadRows and DiscardRows take rows from the other end. The queue's lock guards
/// the slot counts, and PulseAll wakes the other side after each change.
/// </summary>
internal sealed class BackgroundReaderImage : ChannelNode , IWorkItem, Disposable, IDisposableResource, System.IDisposable {
    [Borrowed]
    private IMutableMeasurement source;
    [Borrowed]
    private SlotQueue queue;
    private AudioChunk[] rows;
    [Borrowed]
    private Job job;
    /// <summary>
    /// This node is already the background wrapper, so a second call returns itself and does not
    /// stack another queue.
    /// </summary>
    public override IMutableMeasurement CreateBlank()
    {
        return this;
    }

    public void Prepare()
    {
    }

    /// <summary>
    /// Producer loop, run while the source's IsValid is false and the job is not cancelled. It
    /// waits under the lock for a free slot, reads into that slot with the lock released so the
    /// consumer is not blocked during the read, then publishes the slot and wakes waiters.
    /// </summary>
    public void Execute(RunContext context)
    {
        while (!this.source.IsValid && !context.IsCancelled) {
            this.queue.Lock();
            AudioChunk row;
            try {
                // Cancellation is checked on every wake-up so a cancel stops the producer even
                // when the queue is full.
                while (this.queue.WritableCount < 1) {
                    if (context.IsCancelled) {
                        return;
                    }
                    this.queue.Wait();
                }
                row = this.rows[this.queue.AcquireWrite(1)];
            }
            finally {
                this.queue.Unlock();
            }
            this.source.IndexOf(row);
            this.queue.Lock();
            try {
                this.queue.ReleaseWrite();
                this.queue.PulseAll();
            }
            finally {
                this.queue.Unlock();
            }
        }
    }

    public void Begin()
    {
    }

    /// <summary>
    /// The job is disposed before the queue and source that Execute uses; the row buffers are
    /// dropped last.
    /// </summary>
    protected override void ReleaseResources()
    {
        if (this.job != null) {
            this.job.Dispose();
            this.job = null;
        }
        if (this.queue != null) {
            this.queue.Dispose();
            this.queue = null;
        }
        if (this.source != null) {
            this.source.Dispose();
            this.source = null;
        }
        this.rows = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Consumer side: waits under the lock until a filled slot exists, then copies rowWidth pixels
    /// from it into target and frees the slot so the producer can refill it.
    /// </summary>
    protected override void ReadRows(int rowIndex, AudioChunk target)
    {
        this.queue.Lock();
        try {
            while (this.queue.ReadableCount == 0) {
                // If the node is no longer started, the method returns with target untouched, and
                // FinishRow is skipped.
                if (!StateExtensions.IsStarted(this)) {
                    return;
                }
                ErrorInfo error;
                // An error recorded by the job is rethrown here as an archive IO error carrying
                // its message, so reading does not wait forever on a producer that stopped.
                if ((error = this.job.Error) != null) {
                    throw ArchiveIoException.ForFileError("Image_Background_Reader.DoReadScanline", error.Message);
                }
                this.queue.Wait();
            }
            this.rows[this.queue.AcquireRead(1)].CopyTo(0, target, 0, this.rowWidth);
            this.queue.ReleaseRead();
            this.queue.PulseAll();
        }
        finally {
            this.queue.Unlock();
        }
        this.FinishRow(target);
    }

    /// <summary>
    /// Consumes count filled slots without copying them, freeing each slot and waking the producer;
    /// it stops early if the node is no longer started.
    /// </summary>
    protected override void DiscardRows(int count)
    {
        this.queue.Lock();
        try {
            while (0 < count--) {
                while (0 == this.queue.ReadableCount) {
                    if (!StateExtensions.IsStarted(this)) {
                        return;
                    }
                    this.queue.Wait();
                }
                this.queue.AcquireRead(1);
                this.queue.ReleaseRead();
                this.queue.PulseAll();
            }
        }
        finally {
            this.queue.Unlock();
        }
    }

    /// <summary>
    /// Without the Buffered flag no queue, row buffers or job are created. With it, all 32 buffers
    /// are allocated from the source's layout before the job starts, so Execute never sees a
    /// missing slot.
    /// </summary>
    internal BackgroundReaderImage(Axes flags, [Borrowed] IMutableMeasurement source) : base(flags)
    {
        this.source = source;
        this.InheritCoverage(((IMeasurement) source), null);
        this.InheritTransform(((IMeasurement) source), null);
        this.InheritBufferOptions(((IMeasurement) source), null);
        this.InheritMetadata(((IMeasurement) source));
        this.SetMode(source.Mode);
        this.SetDimensions(source.Count, source.Precision, source.Render);
        if (!this.NeedsBuffer) {
            return;
        }
        this.queue = new SlotQueue(32, null);
        this.rows = new AudioChunk[32];
        {
            int next = 0;
            int count = this.rows.Length;
            while (next < count) {
                int index = next++;
                this.rows[index] = AudioChunk.Create(((IMeasurement) source));
            }
        }
        this.job = Job.Create("Image_Background_Reader", ((IWorkItem) this), null, RunFlags.Background | RunFlags.Cancellable);
        // IsBackground is set to false on the job after it is created with the Background flag,
        // and before Start.
        this.job.IsBackground = false;
        this.job.Start();
    }
}

/// <summary>
/// Image value for single-channel work: extract turns one channel of the source into gray; inject
/// writes the source's intensity into one channel, either of a gray image or of the other image.
/// </summary>
internal sealed class ChannelExtract : ImageValueDecorator {
    private readonly ElementKind channel;
    private readonly bool extract;
    private readonly IUnitValue other;

    public override int GetHashCode()
    {
        return HashCodeCombiner.MixInt(base.GetHashCode(), 1568219830);
    }

    /// <summary>
    /// Equal only to another ChannelExtract with the same channel, mode and other value, compared
    /// with EqualityHelper so two null others also match, plus a matching base comparison.
    /// </summary>
    protected override bool IsSameAs(ImageValue value)
    {
        ChannelExtract node;
        if ((node = value as ChannelExtract) == null) {
            return false;
        }
        return this.channel == node.channel && this.extract == node.extract && EqualityHelper<IUnitValue>.AreEqual(this.other, node.other) && base.IsSameAs(value);
    }

    /// <summary>
    /// Both inputs are normalized with the same axes; a null other gives ChannelMix a null target,
    /// which selects the gray-inject mode.
    /// </summary>
    protected override IMutableMeasurement Realize(Axes axes)
    {
        IMutableMeasurement image = this.source.Normalize(axes);
        IMutableMeasurement target;
        if (this.other == null) {
            target = null;
        }
        else {
            target = this.other.Normalize(axes);
        }
        return new ChannelMix(axes, image, this.channel, target, this.extract);
    }

    /// <summary>
    /// Extract serializes as IntensityFrom. Inject walks the chain of nested inject values through
    /// other; when at least three more channels are found, it emits one Combine operation instead
    /// of nested IntensityTo operations.
    /// </summary>
    protected override ConfigValue BuildConfig()
    {
        if (this.extract) {
            return ImageOperations.Factory.GetInstance().IntensityFromOp.CreateTemplate().NewInstance().SetConfigured("image", (IFactory) this.source).SetChild("channel", ErrorFactory.Instance.ToValue(this.channel));
        }
        // Slots are indexed by each channel's integer value. This value's channel is filled first,
        // so a deeper injection into the same channel is ignored, and count covers only channels
        // added from the chain.
        IUnitValue[] inputs = new IUnitValue[6];
        int count = 0;
        inputs[((int) this.channel)] = this.source;
        IUnitValue current = this.other;
        // The walk stops at the first value that is not an inject ChannelExtract; that value
        // becomes the Combine base image. E.g. inject Red over Green over Blue over Alpha over X
        // gives count 3 and base image X.
        while (current is ChannelExtract) {
            ChannelExtract node = ((ChannelExtract) current);
            if (node.extract) {
                break;
            }
            int index = ((int) node.channel);
            if (inputs[index] == null) {
                inputs[index] = node.source;
                count += 1;
            }
            current = node.other;
        }
        if (count >= 3) {
            ConfigValue config = ImageOperations.Factory.GetInstance().CombineOp.CreateTemplate().NewInstance().SetConfigured("image", (IFactory) current);
            {
                int next = 0;
                int length = inputs.Length;
                while (next < length) {
                    int index = next++;
                    string key;
                    // Each index is mapped to its config key; indices outside the named kinds are
                    // skipped, and empty slots are still set with a null input.
                    switch (((ElementKind) index)) {
                        case ElementKind.Intensity:
                            key = "intensity";
                            break;
                        case ElementKind.Red:
                            key = "red";
                            break;
                        case ElementKind.Green:
                            key = "green";
                            break;
                        case ElementKind.Blue:
                            key = "blue";
                            break;
                        case ElementKind.Alpha:
                            key = "alpha";
                            break;
                        case ElementKind.Void:
                            key = "void";
                            break;
                        default:
                            continue;
                    }
                    config.SetConfigured(key, (IFactory) inputs[index]);
                }
            }
            return config;
        }
        // Fewer than three collected channels: a single IntensityTo where "second" is the source
        // and "first" is the other value.
        return ImageOperations.Factory.GetInstance().IntensityToOp.CreateTemplate().NewInstance().SetConfigured("second", (IFactory) this.source).SetChild("channel", ErrorFactory.Instance.ToValue(this.channel)).SetConfigured("first", (IFactory) this.other);
    }

    internal ChannelExtract(IUnitValue source, ElementKind channel, IUnitValue other, bool extract) : base(source)
    {
        this.channel = channel;
        this.other = other;
        this.extract = extract;
    }
}

/// <summary>
/// Node for channel operations in three modes: extract turns one channel into gray; inject without
/// other turns intensity into a single-channel pixel; inject with other overwrites one channel of
/// other's pixels with the source's intensity.
/// </summary>
internal sealed class ChannelMix : ChannelNode {
    private readonly ElementKind channel;
    private readonly bool extract;
    [Borrowed]
    private IMutableMeasurement source;
    private AudioChunk rowBuffer;
    [Borrowed]
    private IMutableMeasurement other;
    /// <summary>
    /// Background wrapping is pushed to both inputs and this node returns itself, so both inputs
    /// may fill rows in the background.
    /// </summary>
    public override IMutableMeasurement CreateBlank()
    {
        this.source = this.source.CreateBlank();
        if (this.other != null) {
            this.other = this.other.CreateBlank();
        }
        return this;
    }

    protected override void ReleaseResources()
    {
        if (this.source != null) {
            this.source.Dispose();
            this.source = null;
        }
        if (this.other != null) {
            this.other.Dispose();
            this.other = null;
        }
        this.rowBuffer = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Every mode reads one row from each input per call, keeping the inputs row-aligned; only the
    /// two-input mode needs rowBuffer.
    /// </summary>
    protected override void ReadRows(int rowIndex, AudioChunk target)
    {
        if (this.extract) {
            this.source.IndexOf(target);
            {
                int next = 0;
                int count = this.rowWidth;
                while (next < count) {
                    int index = next++;
                    int value;
                    // A negative channel value marks a missing pixel and clears it; any other
                    // value becomes gray.
                    if ((value = target.GetChannel(index, this.channel)) < 0) {
                        target.Clear(index);
                    }
                    else {
                        target.SetGray(index, value, 16777215);
                    }
                }
            }
        }
        else {
            if (this.other == null) {
                this.source.IndexOf(target);
                {
                    int next = 0;
                    int count = this.rowWidth;
                    while (next < count) {
                        int index = next++;
                        int value;
                        if ((value = target.GetIntensity(index)) < 0) {
                            target.Clear(index);
                        }
                        else {
                            // The pixel is first set to zero gray, so only the chosen channel
                            // carries the intensity.
                            target.SetGray(index, 0, 16777215);
                            target.SetChannel(index, this.channel, value);
                        }
                    }
                }
            }
            else {
                // Other is read straight into target as the base, and the source row goes into
                // rowBuffer to supply the intensity.
                this.other.IndexOf(target);
                this.source.IndexOf(this.rowBuffer);
                {
                    int next = 0;
                    int count = this.rowWidth;
                    while (next < count) {
                        int index = next++;
                        int value;
                        // Pixels where the source has no intensity or the base is empty keep the
                        // base value unchanged.
                        if ((value = this.rowBuffer.GetIntensity(index)) >= 0 && !target.IsEmpty(index)) {
                            target.SetChannel(index, this.channel, value);
                        }
                    }
                }
            }
        }
        this.FinishRow(target);
    }

    /// <summary>
    /// Both inputs skip the same count so they stay aligned.
    /// </summary>
    protected override void DiscardRows(int count)
    {
        this.source.Resize(count);
        if (this.other != null) {
            this.other.Resize(count);
        }
    }

    /// <summary>
    /// The order matters: coverage is settled first and both inputs are converted to it, then both
    /// are resampled to the larger size, and only then is the transform inherited, because
    /// CreateGrid rescales transforms.
    /// </summary>
    internal ChannelMix(Axes flags, [Borrowed] IMutableMeasurement source, ElementKind channel, [Borrowed] IMutableMeasurement other, bool extract) : base(flags)
    {
        this.source = source;
        this.channel = channel;
        this.other = other;
        this.extract = extract;
        this.InheritCoverage(((IMeasurement) this.source), ((IMeasurement) this.other));
        // Extract and non-RGB channels inherit buffer options from the inputs; RGB injection
        // always uses Clamp with no traits.
        if (extract || (channel != ElementKind.Red && channel != ElementKind.Green && channel != ElementKind.Blue)) {
            this.InheritBufferOptions(((IMeasurement) this.source), ((IMeasurement) this.other));
        }
        else {
            if (this.other == null) {
                this.SetBufferOptions(BufferOptions.Clamp, RenderFlags2.None);
            }
            else {
                this.SetBufferOptions(BufferOptions.Clamp, RenderFlags2.None);
            }
        }
        this.region = FilePath.Combine(FilePath.FromContext((ErrorContext) this.source), FilePath.Combine(FilePath.FromContext((ErrorContext) this.other), null));
        this.source = ((ISelfFactory<IMutableMeasurement>) this.source).CreateTaggedOrDefault(this.Coverage, false);
        if (this.other != null) {
            this.other = ((ISelfFactory<IMutableMeasurement>) this.other).CreateTaggedOrDefault(this.Coverage, false);
        }
        // E.g. source 100x50 and other 80x60 give 100x60: source grows in height and other grows
        // in width.
        int width = this.source.Count;
        int height = this.source.Precision;
        if (this.other != null) {
            width = MathUtil.Max(width, this.other.Count);
            height = MathUtil.Max(height, this.other.Precision);
        }
        this.source = ((ISelfFactory<IMutableMeasurement>) this.source).CreateGrid(width, height);
        if (this.other != null) {
            this.other = ((ISelfFactory<IMutableMeasurement>) this.other).CreateGrid(width, height);
        }
        this.InheritTransform(((IMeasurement) this.source), ((IMeasurement) this.other));
        this.SetDimensions(width, height, RenderFlags2.None);
        if (extract) {
            // Traits here are read from the constructor parameter source, the input as it was
            // before coverage and grid wrapping. Only Adjusted and Filtered carry over; extract
            // adds Grayscale.
            this.traits = RenderFlags2.Grayscale | (source.Render & (RenderFlags2.Adjusted | RenderFlags2.Filtered));
        }
        else {
            this.traits = source.Render & (RenderFlags2.Adjusted | RenderFlags2.Filtered);
            if (this.other != null) {
                this.traits |= this.other.Render & (RenderFlags2.Adjusted | RenderFlags2.Filtered);
            }
            // Injecting into red, green or blue marks the result as Color; injecting into alpha
            // marks it Translucent.
            if (channel == ElementKind.Red || channel == ElementKind.Green || channel == ElementKind.Blue) {
                this.traits |= RenderFlags2.Color;
            }
            else if (channel == ElementKind.Alpha) {
                this.traits |= RenderFlags2.Translucent;
            }
        }
        if (!this.NeedsBuffer) {
            return;
        }
        // rowBuffer is sized from the converted other because in two-input mode it receives source
        // rows laid out like the shared grid.
        if (this.other != null) {
            this.rowBuffer = AudioChunk.Create(((IMeasurement) this.other));
        }
    }
}

/// <summary>
/// Image value for a rectangular crop; it turns into a node through CreateRect, which hands back
/// the source node itself when the rectangle covers the whole image.
/// </summary>
internal sealed class CropRegion : ImageValueDecorator {
    private readonly int height;
    private readonly int width;
    private readonly int offsetX;
    private readonly int offsetY;

    public override int GetHashCode()
    {
        return HashCodeCombiner.MixInt(base.GetHashCode(), 117831096);
    }

    /// <summary>
    /// Equal only to another crop with the same offsets and size and a matching base comparison.
    /// </summary>
    protected override bool IsSameAs(ImageValue other)
    {
        CropRegion region;
        if ((region = other as CropRegion) == null) {
            return false;
        }
        return this.height == region.height && this.width == region.width && this.offsetX == region.offsetX && this.offsetY == region.offsetY && base.IsSameAs(other);
    }

    protected override IMutableMeasurement Realize(Axes axes)
    {
        return this.source.Normalize(axes).CreateRect(this.offsetX, this.offsetY, this.width, this.height);
    }

    protected override ConfigValue BuildConfig()
    {
        return ImageOperations.Factory.GetInstance().ClipOp.CreateTemplate().NewInstance().SetConfigured("image", (IFactory) this.source).SetLong("x", this.offsetX).SetLong("y", this.offsetY).SetLong("width", this.width).SetLong("height", this.height);
    }

    internal CropRegion(IUnitValue source, int x, int y, int width, int height) : base(source)
    {
        this.offsetX = x;
        this.offsetY = y;
        this.width = width;
        this.height = height;
    }
}

/// <summary>
/// Crop node: rows above offsetY are skipped on the source before reading, and each output row
/// copies rowWidth pixels from offsetX of the source row.
/// </summary>
internal sealed class RowSelect : ChannelNode {
    [Borrowed]
    private IMutableMeasurement source;
    private AudioChunk rowBuffer;
    private readonly int offsetX;
    private readonly int offsetY;
    protected override void ReleaseResources()
    {
        if (this.source != null) {
            this.source.Dispose();
            this.source = null;
        }
        this.rowBuffer = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Before any read, the source's Rank is raised to offsetY by skipping the gap; e.g. offsetY 10
    /// with Rank 0 skips 10 rows. After that each call reads one source row.
    /// </summary>
    protected override void ReadRows(int rowIndex, AudioChunk target)
    {
        if (this.source.Rank < this.offsetY) {
            this.source.Resize(this.offsetY - this.source.Rank);
        }
        this.source.IndexOf(this.rowBuffer);
        // Columns left of offsetX are dropped; rowWidth is the cropped width set in the
        // constructor.
        this.rowBuffer.CopyTo(this.offsetX, target, 0, this.rowWidth);
        this.FinishRow(target);
    }

    /// <summary>
    /// The leading offset is skipped first, then count rows only while the source still has rows
    /// left; e.g. Precision 100 with Rank 100 skips nothing.
    /// </summary>
    protected override void DiscardRows(int count)
    {
        if (this.source.Rank < this.offsetY) {
            this.source.Resize(this.offsetY - this.source.Rank);
        }
        if (MathUtil.Min(this.source.Precision - this.source.Rank, count) > 0) {
            this.source.Resize(count);
        }
    }

    internal RowSelect(Axes flags, [Borrowed] IMutableMeasurement source, int x, int y, int width, int height) : base(flags)
    {
        this.source = source;
        this.offsetX = x;
        this.offsetY = y;
        this.InheritCoverage(((IMeasurement) source), null);
        this.InheritTransform(((IMeasurement) source), null);
        this.InheritBufferOptions(((IMeasurement) source), null);
        this.SetMode(source.Mode);
        // The transform is moved by the crop offset so cropped pixel (0, 0) keeps the position
        // that source pixel (x, y) had.
        if (this.transform != null) {
            this.transform = this.transform.Translate(((double) x), ((double) y));
        }
        // Output size is the requested crop size, not the source size; traits are taken from the
        // source unchanged.
        this.SetDimensions(width, height, source.Render);
        if (!this.NeedsBuffer) {
            return;
        }
        this.rowBuffer = AudioChunk.Create(((IMeasurement) source));
    }
}
