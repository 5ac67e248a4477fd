internal sealed partial class GpuResourceCache
{
    /// <summary>The buffer source of the device the cache holds resources for.</summary>
    public IGridSource Buffers => context.Graphics.GridSource;
}
