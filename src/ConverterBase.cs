/// <summary>
/// Convenience base class for specific trajectory converters.
/// </summary>
internal abstract class ConverterBase<TInput, TInputLayout, TOutput> : IFunction<TInput, TOutput> where TInput : struct where TInputLayout : struct, IComponentLayout<TInput> where TOutput : struct {

    /// <summary>
    /// Declared point type.
    /// </summary>
    protected readonly TInputLayout channels;

    /// <summary>
    /// Builds an output point from the input point and the converted coordinates.
    /// </summary>
    public abstract TOutput Compose(TInput point, double latitude, double longitude, double altitude);

    /// <summary>
    /// Constructor
    /// </summary>
    protected ConverterBase() {
        // The layout is a struct, so default is its only instance.
        channels = default(TInputLayout);
    }
}
