/// <summary>
/// An image described by its reader (<see cref="CreateReader"/>), its configuration
/// (<see cref="CreateConfig"/>) and equality (<see cref="IsSameImage"/>).
/// </summary>
internal abstract class DescribedImageValue : ImageValue
{
    protected abstract IMutableMeasurement CreateReader(Axes axes);

    protected abstract ConfigValue CreateConfig();

    /// <summary>True when <paramref name="other"/> describes the same image; the base compares types.</summary>
    protected virtual bool IsSameImage(DescribedImageValue other) => other.GetType() == GetType();

    protected sealed override IMutableMeasurement Realize(Axes axes) => CreateReader(axes);

    protected sealed override ConfigValue BuildConfig() => CreateConfig();

    protected sealed override bool IsSameAs(ImageValue other) => other is DescribedImageValue value && IsSameImage(value);
}
