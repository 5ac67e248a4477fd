/// <summary>An image read from a producer that another part (such as a heightmap) creates.</summary>
internal abstract class ProducerFactory : ImageValue
{
    protected abstract IMutableMeasurement CreateProcessor(Axes axes);

    protected abstract ConfigValue Describe();

    protected sealed override IMutableMeasurement Realize(Axes axes) => CreateProcessor(axes);

    protected sealed override ConfigValue BuildConfig() => Describe();
}
