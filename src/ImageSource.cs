using System;

/// <summary>
/// An image described by the reader it opens (<see cref="CreateTile"/>), with the factories of
/// the image operations that start from data rather than from another image.
/// </summary>
internal abstract class ImageSource : ImageValue
{
    protected abstract IMutableMeasurement CreateTile(Axes axes);

    protected new abstract ConfigValue ToConfig();

    /// <summary>True when <paramref name="other"/> describes the same image; the base compares types.</summary>
    protected virtual bool IsEqualTo(ImageSource other) => other.GetType() == GetType();

    protected sealed override IMutableMeasurement Realize(Axes axes) => CreateTile(axes);

    protected sealed override ConfigValue BuildConfig() => ToConfig();

    protected sealed override bool IsSameAs(ImageValue other) => other is ImageSource source && IsEqualTo(source);

    /// <summary>The same image read with background prefetching.</summary>
    public virtual IUnitValue Resolve() => base.Reopen();

    public sealed override IUnitValue Reopen() => Resolve();

    /// <summary>The image with the given coverage, resampled when it differs.</summary>
    public virtual IUnitValue WithCoverage(Visibility coverage, bool wrap = false) => base.CreateTaggedOrDefault(coverage, wrap);

    public sealed override IUnitValue CreateTaggedOrDefault(Visibility coverage, bool wrap = false) => WithCoverage(coverage, wrap);

    /// <summary>
    /// An image made of channels: each given input's intensity goes into its channel of the image
    /// built so far, starting from <paramref name="image"/> (all inputs may be null).
    /// </summary>
    public static IUnitValue Combine(IUnitValue image, IUnitValue intensity, IUnitValue red, IUnitValue green, IUnitValue blue, IUnitValue alpha, IUnitValue empty)
    {
        IUnitValue result = image;
        IUnitValue[] inputs = { intensity, red, green, blue, alpha, empty };
        for (int i = 0; i < inputs.Length; i++)
        {
            if (inputs[i] == null)
                continue;
            ElementKind channel = (ElementKind)i;
            result = result == null ? inputs[i].IntensityTo(channel) : inputs[i].IntensityTo(channel, result);
        }
        return result;
    }

    public static IUnitValue Constant(int width, int height, long color) => new ConstantImage(width, height, color);

    public static IUnitValue EncodeNormals(IUnitValue normal, IUnitValue map) => new NormalMapKey(normal, map);

    public static IUnitValue FromFile(IFlagged data, ImageDefaults format) => new FormattedDataKey(data, format);

    public static IUnitValue Grid(int columns, int overlap, IUnitValue[] images) => new ImageMontage(columns, overlap, images);

    public static IUnitValue Random(int width, int height, int voidPercent, int seed) => new DitherOperation(seed, width, height, voidPercent);

    public static IUnitValue Raw(IFlagged data, int width, int height, RawLayout layout, long offset, int stride) => new RawImageSource(data, width, height, layout, offset, stride);

    public static IUnitValue Procedural(IValueMarker function, int width, int height, Matrix3 transform, RenderFlags2 format, BufferOptions layer) => new TileLayout(function, width, height, transform, layer, format);
}
