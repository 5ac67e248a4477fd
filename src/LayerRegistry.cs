/// <summary>
/// Opens heightmap datasets from file handles, one shared dataset per path, and holds the block
/// cache that the datasets and shape layers it serves page their blocks through.
/// </summary>
internal sealed class LayerRegistry : ResourceCache<HeightmapDataset>
{
    private BlockCache blocks;

    /// <summary>The block cache of the datasets and shape layers built through BaseLayer.</summary>
    public BlockCache Blocks => blocks;

    protected override HeightmapDataset CreateItem(FileHandle file)
    {
        return HeightmapDataset.Open(new CachedStream(file), blocks);
    }

    public HeightmapDataset OpenCanvas(FilePath path, bool readOnly, ContextCallback callback = null)
    {
        return Open(path, readOnly, callback);
    }

    public void EnterLock()
    {
        Enter();
    }

    public void ExitLock()
    {
        Exit();
    }

    [Constructor]
    public LayerRegistry()
    {
        blocks = new BlockCache(256);
    }

    protected override void ReleaseResources()
    {
        if (blocks != null)
        {
            blocks.Dispose();
            blocks = null;
        }
        base.ReleaseResources();
    }
}
