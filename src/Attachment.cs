/// <summary>
/// Holds the sources of an attached job.
/// </summary>
partial class Attachment : IPathHolder
{
    protected Orientation sourceA, sourceB;

    protected IDataSource job;

    protected MeshTree chunkData;

    protected Triangulator3 heightSource;

    protected Mesh materialSource;





    /// <summary>
    /// Returns a value indicating whether a job is attached.
    /// </summary>
    public bool HasJob => job != null;



    /// <summary>
    /// Gets the job attached to this object, or null.
    /// </summary>
    public IDataSource Job => job;



    /// <summary>
    /// Attaches the object to a job.
    /// </summary>
    public virtual void Attach(IDataSource source)
    {
        // Reads Palette, Renderer, Cache and Model.Layer from source; source must not be null.
        job = source;
        heightSource = source.Palette;
        chunkData = source.Renderer;
        materialSource = source.Cache;
        sourceA = source.Model.Layer.First;
        sourceB = source.Model.Layer.Second;
    }

    /// <summary>
    /// Detaches the object from its job.
    /// </summary>
    public virtual void Detach()
    {
        // sourceA and sourceB are not cleared here, so they keep the last attached layers.
        heightSource = null;
        job = null;
        chunkData = null;
        materialSource = null;
    }
}
