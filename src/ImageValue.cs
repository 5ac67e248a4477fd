using System;

/// <summary>
/// The description of an image: it opens a reader for the axes asked (<see cref="Realize"/>),
/// tells its configuration (<see cref="BuildConfig"/>), and builds further images that apply an
/// operation to this one.
/// </summary>
internal abstract class ImageValue : IUnitValue
{
    /// <summary>Configuration binder of all images.</summary>
    public static IBinder<IUnitValue> Registry => ImageOperations.Factory.GetInstance();

    /// <summary>Opens a reader of this image.</summary>
    protected abstract IMutableMeasurement Realize(Axes axes);

    protected abstract ConfigValue BuildConfig();

    /// <summary>True when <paramref name="other"/> describes the same image; the base compares types.</summary>
    protected virtual bool IsSameAs(ImageValue other) => other.GetType() == GetType();

    public ConfigValue ToConfig() => BuildConfig();

    public bool Equals(IUnitValue other) => other is ImageValue value && (ReferenceEquals(this, value) || IsSameAs(value));

    public override bool Equals(object obj) => obj is IUnitValue value && Equals(value);

    public override int GetHashCode() => GetType().GetHashCode();

    /// <summary>Opens a reader of the pixels, rows top to bottom (Vertical: GIF deinterlaces).</summary>
    public IMutableMeasurement Normalize() => Realize(Axes.Buffered | Axes.Vertical);

    public IMutableMeasurement Normalize(Axes axes) => Realize(axes);

    public IMeasurement AsMeasurement() => Realize(Axes.None);

    public IMeasurement AsMeasurement(Axes axes) => Realize(axes);

    /// <summary>Reads the image into texels of the given format (the image's own when null), with mipmap levels.</summary>
    public virtual SampleLevel Compute(Orientation orientation = Orientation.Auto, PixelFormat format = null, int level = 0, bool clamp = true)
    {
        ColorBuffer pixels = Realize(Axes.Buffered | Axes.Sequential).Resolve();
        SampleLevel result = (format ?? PixelFormat.FromFormat(pixels.Format)).CreateImage(pixels.Width4, pixels.Height4, level);
        result.ReadRegion(pixels, 0, 0);
        return result;
    }

    /// <summary>A task that writes this image with the writer; <paramref name="apply"/> lets it read rows in order.</summary>
    public Drawing Convert([Borrowed] IApplicable applicable, bool apply = true) => new ImageWriteTask(this, apply, applicable);

    /// <summary>Alpha below one half made transparent, the rest opaque.</summary>
    public virtual IUnitValue ClampAlpha() => new ImageAsSource(this);

    /// <summary>The same image read with background prefetching.</summary>
    public virtual IUnitValue Reopen() => new ImageIdentity(this);

    public virtual IUnitValue CreateFromCount(int brightness, int saturation = 0) => new ColorAdjustment(this, brightness, saturation);
    public IUnitValue CreateDefault() => ClampAlpha();
    public IUnitValue CreateBlank() => Reopen();
    public virtual IUnitValue CreateOfKind(ElementKind kind) => new ChannelExtract(this, kind, null, true);
    public virtual IUnitValue CreateVariant(ElementKind kind) => new ChannelExtract(this, kind, null, false);
    public virtual IUnitValue CreateVariant(ElementKind kind, IUnitValue template) => new ChannelExtract(this, kind, template, false);

    public virtual IUnitValue CreateRect(int x, int y, int width, int height) => new CropRegion(this, x, y, width, height);

    public virtual IUnitValue CreateFromTicks(long color = -281474976710656L, int step = 1) => new ColorWidthKey(this, color, step);

    public virtual IUnitValue CreateFromName(string name, ElementKind kind = ElementKind.Unknown) => kind == ElementKind.Void ? this : new ChannelFunctionNode(this, name, kind);

    /// <summary>Void inverts nothing; Intensity inverts red, green and blue; Alpha inverts alpha.</summary>
    public virtual IUnitValue CreateFromKind(ElementKind kind)
    {
        if (kind == ElementKind.Void)
            return this;
        return new InvertChannelsOperation(this, kind == ElementKind.Red || kind == ElementKind.Intensity, kind == ElementKind.Green || kind == ElementKind.Intensity, kind == ElementKind.Blue || kind == ElementKind.Intensity, kind == ElementKind.Alpha);
    }

    public virtual IUnitValue Merge(IUnitValue other, ColorOperation mode) => new BlendOperation(this, other, mode);

    public virtual IUnitValue CreateSized(int size = 1) => size == 0 ? this : new BrightnessOperation(this, size);

    public virtual IUnitValue CreateGrid(int columns, int rows, Alignment2 alignment = Alignment2.Start) => new ImageResizeSource(this, columns, rows, alignment);

    public virtual IUnitValue CreateTagged(Visibility visibility) => new ImageStep(this, ImageStep.Kind.Coverage) { Coverage = visibility };

    public virtual IUnitValue CreateFromScale(double scale) => new ImageStep(this, ImageStep.Kind.Gamma) { Number = scale };

    public virtual IUnitValue CreateFromSource(Raster raster) => new ImageStep(this, ImageStep.Kind.Georef) { Georef = raster };

    public virtual IUnitValue CreateWithFlags(BufferOptions options, RenderFlags2 flags = RenderFlags2.None) => new ImageStep(this, ImageStep.Kind.Layer) { Layer = options, Format = flags };

    public virtual IUnitValue CreateFromRatio(double ratio) => new ImageStep(this, ImageStep.Kind.NoData) { Number = ratio };

    public virtual IUnitValue CreateFromMapping(ColorMapping mapping, bool invert = false) => new ImageStep(this, ImageStep.Kind.Range) { Mapping = mapping, Reinterpret = invert };

    public virtual IUnitValue CreateFromUnit(Interval interval) => new ImageStep(this, ImageStep.Kind.Values) { Values = interval };

    public virtual IUnitValue CreateNew() => new CloneSource(this);

    public virtual IUnitValue CreateTaggedOrDefault(Visibility visibility, bool fallback = false) => new CoverageImage(this, visibility, fallback);
}
