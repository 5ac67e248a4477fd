/// <summary>
/// An image described by its reader (<see cref="CreateReader"/>) and configuration
/// (<see cref="CreateConfigValue"/>).
/// </summary>
internal abstract class ImageNode : ImageValue
{
    /// <summary>Configuration binder of all images (the same as <see cref="ImageValue.Registry"/>).</summary>
    public static IBinder<IUnitValue> Descriptor => Registry;

    protected abstract IMutableMeasurement CreateReader(Axes axes);

    /// <summary>The configuration of the image; none (the null value) for images built by code only.</summary>
    protected virtual ConfigValue CreateConfigValue() => ConfigValue.NullValue;

    /// <summary>True when <paramref name="other"/> describes the same image; the base compares types.</summary>
    protected virtual bool IsEqualTo(ImageNode other) => other.GetType() == GetType();

    protected sealed override IMutableMeasurement Realize(Axes axes) => CreateReader(axes);

    protected sealed override ConfigValue BuildConfig() => CreateConfigValue();

    protected sealed override bool IsSameAs(ImageValue other) => other is ImageNode node && IsEqualTo(node);
}
