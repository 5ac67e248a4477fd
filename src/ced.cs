/// <summary>
/// An image described by its reader (<see cref="CreateReader"/>), its configuration
/// (<see cref="__n51644bbefd24ffb89a9e3ae5"/>) and equality (<see cref="__n83fea13a858bd74a10e8e737"/>).
/// </summary>
internal abstract class ced : ImageValue
{
    /// <summary>Same as <see cref="ImageLoader.Load"/>.</summary>
    public static IUnitValue tws(FilePath path, ImageDefaults format, bool absolute) => ImageLoader.Load(path, format, absolute);

    protected abstract IMutableMeasurement CreateReader(Axes axes);

    protected abstract ConfigValue __n51644bbefd24ffb89a9e3ae5();

    /// <summary>True when <paramref name="other"/> describes the same image; the base compares types.</summary>
    protected virtual bool __n83fea13a858bd74a10e8e737(ced other) => other.GetType() == GetType();

    protected sealed override IMutableMeasurement Realize(Axes axes) => CreateReader(axes);

    protected sealed override ConfigValue BuildConfig() => __n51644bbefd24ffb89a9e3ae5();

    protected sealed override bool IsSameAs(ImageValue other) => other is ced value && __n83fea13a858bd74a10e8e737(value);
}
