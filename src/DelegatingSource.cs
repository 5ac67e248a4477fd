/*
 * Forwards format, georeference, flushing and tile-existence checks to a wrapped render target,
 * and re-sends that target's tile notifications as coming from this source. The constructor
 * subscribes to the target's Items2. ReleaseResources unsubscribes, then disposes the target.
 */
using System;
internal abstract partial class DelegatingSource<TTarget> : ConvertingSourceBase, ITypedChangeHandler<TileVisit> where TTarget : class, IRenderTarget {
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
    public override void Visit(DrawFlags flags) {
        // Visit is served by the target's Flush.
        wrapped.Flush(flags);
    }
    public virtual void Dispatch(TileVisit visit) {
        observers.NotifyTyped(visit.WithSource(this));
    }
    protected DelegatingSource([Borrowed] TTarget target, PixelFormat format, int maxLevels) : base((IRenderTarget)target, format, maxLevels) {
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
    protected override bool Render(Orientation face, int level, int x, int y) {
        // The render check only asks whether the target contains the tile.
        return wrapped.Contains(face, level, x, y);
    }
}
