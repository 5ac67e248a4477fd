internal sealed partial class ResourceCache2
{
    /// <summary>The buffer source of the device the cache holds resources for.</summary>
    public IGridSource Buffers => context.Graphics.GridSource;
}
