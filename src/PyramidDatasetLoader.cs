/// <summary>
/// Resource cache of pyramid datasets, each opened from a file handle through a cached stream.
/// </summary>
internal sealed class PyramidDatasetLoader : ResourceCache<IPyramidDataset> {
    protected override IPyramidDataset CreateItem(FileHandle file) {
        return PixelPyramidDataset.Open(new CachedStream(file));
    }
    [Constructor]
    public PyramidDatasetLoader() {
    }
}
