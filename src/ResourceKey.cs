/// <summary>
/// An image described by a key: the reader it creates (<see cref="CreateResource"/>), its
/// configuration and the equality of keys.
/// </summary>
internal abstract class ResourceKey : ImageValue
{
    protected abstract IMutableMeasurement CreateResource(Axes axes);

    protected new abstract ConfigValue ToConfig();

    /// <summary>True when <paramref name="other"/> describes the same image; the base compares types.</summary>
    protected virtual bool EqualsCore(ResourceKey other) => other.GetType() == GetType();

    protected sealed override IMutableMeasurement Realize(Axes axes) => CreateResource(axes);

    protected sealed override ConfigValue BuildConfig() => ToConfig();

    protected sealed override bool IsSameAs(ImageValue other) => other is ResourceKey key && EqualsCore(key);
}
