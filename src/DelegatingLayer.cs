/*
 * Passes format, georeference, flushing, rendering and tile-existence queries through to a wrapped
 * render target, and republishes that target's tile notifications with this layer as their source.
 * Both constructors subscribe to the target's Items2. ReleaseResources unsubscribes before
 * disposing the target, so the layer ends the target's lifetime.
 */
using System;
internal abstract partial class DelegatingLayer<TTarget> : PixelPyramidBase, ITypedChangeHandler<TileVisit> where TTarget : class, IRenderTarget {
    [Borrowed]
    protected TTarget wrapped;
    public override Fit PixelFormat {
        get {
            return wrapped.Surface;
        }
    }
    public override Raster Georeference {
        get {
            return wrapped.Source;
        }
    }
    public override void Flush(DrawFlags flags) {
        wrapped.Flush(flags);
    }
    public virtual void Dispatch(TileVisit visit) {
        // The visit is re-sourced so that observers see this layer, not the wrapped target.
        observers.NotifyTyped(visit.WithSource(this));
    }
    protected DelegatingLayer([Borrowed] TTarget target) : base(target) {
        wrapped = target;
        target.Items2.Subscribe(this);
    }
    protected DelegatingLayer([Borrowed] TTarget target, SwitchState shape, int tileSize, int extent, int padding) : base(shape, tileSize, extent, padding) {
        wrapped = target;
        target.Items2.Subscribe(this);
    }
    protected override void ReleaseResources() {
        if (wrapped != null) {
            wrapped.Items2.Unsubscribe(this);
            ((Disposable)wrapped).Dispose();
            wrapped = null;
        }
        base.ReleaseResources();
    }
    protected override void Render(TileCoverage coverage) {
        wrapped.Snapshot(coverage);
    }
    protected override bool HasTile(Orientation face, int level, int x, int y) {
        return wrapped.Contains(face, level, x, y);
    }
}
