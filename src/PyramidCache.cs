internal sealed partial class PyramidCache : DisposableBase {
    [Borrowed]
    private IIndexedList<PyramidSourceData> pyramids;
    public PyramidCache() : base(false) {
        pyramids = new ArrayList<PyramidSourceData>(12);
    }
    protected override void ReleaseResources() {
        if (pyramids != null) {
            // Releasing the cache disposes every pyramid it holds.
            DisposableHelper<PyramidSourceData>.DisposeList(pyramids);
            pyramids = null;
        }
        base.ReleaseResources();
    }
}
