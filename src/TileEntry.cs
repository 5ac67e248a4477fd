/// <summary>
/// Pairs a canvas with a long value read as its color. Disposing the entry disposes the canvas once
/// and clears it, so releasing it again does nothing more.
/// </summary>
internal sealed class TileEntry : DisposableBase {
    internal readonly long timestamp;
    [Borrowed]
    internal ILayerCanvas source;
    protected override void ReleaseResources() {
        if (source != null) {
            source.Dispose();
            source = null;
        }
        base.ReleaseResources();
    }
    internal TileEntry([Borrowed] ILayerCanvas canvas, long timestamp) : base(false) {
        source = canvas;
        this.timestamp = timestamp;
    }
}
