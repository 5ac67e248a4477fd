/// <summary>
/// Holds the inputs of a terrain and validates that they are present.
/// </summary>
sealed class TerrainSource : DisposableBase, IDescribable 
{
    private IMathModel model;

    [Borrowed]
    private ILayerCanvas canvas;

    private IElementSink sink;

    private IVector offset;

    public TerrainSource()
      : base(default) { offset = VectorFactory.Default; }



    /// <summary>
    /// A missing canvas is reported as heightmap and ends validation. Otherwise geometry is
    /// required when the canvas has no Source and no model is set.
    /// </summary>
    public void Validate(ErrorCollector errors)
    {
        if (canvas == null)
        {
            errors.Add("heightmap", ConfigMessageFactory.Required(), null);
            return;
        }

        if (canvas.Source == null && model == null)
        {
            errors.Add("geometry", ConfigMessageFactory.Required(), null);
        }
    }

    /// <summary>
    /// Only drops the references, and nothing is disposed here.
    /// </summary>
    protected override void ReleaseResources()
    {
        canvas = null;
        sink = null;
        model = null;
        offset = null;
        base.ReleaseResources();
    }
}
