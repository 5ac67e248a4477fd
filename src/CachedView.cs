/*
 * Puts a PyramidCache in front of a wrapped source, with tiles stored under this view's `id`. Tile
 * reads and existence checks go through the cache helpers, which fall back to the wrapped source.
 * Every change passed through Dispatch first invalidates the cached entries for `id`, then
 * propagates with this view as sender. Operations that change the cache or apply a non-zero
 * rotation drop this layer and act on the wrapped source.
 */
using System;

internal sealed class CachedView : DelegatingLayer<PyramidSourceData>
{
    private PyramidCache cache;
    private readonly int id;

    public override ConfigValue ToConfig() => PyramidNodeSchema.Instance.GetInstance().CachedSchema.GetPrototype().NewInstance().SetChild("source", wrapped.ToConfig()).SetChild("cache", cache.ToConfig()).SetLong("id", id).Resolve(this);

    public override PyramidSourceData SaveWith(PyramidCache otherCache, int otherId)
    {
        // Re-saving to the same cache and id keeps this view. Otherwise the view is disposed and
        // the unwrapped source is saved with the new cache.
        if (otherCache == cache && otherId == id)
        {
            return this;
        }

        var source = wrapped.AsPyramid();
        Dispose();
        return source.SaveWith(otherCache, otherId);
    }

    public override void Flush(DrawFlags flags)
    {
        base.Flush(flags);

        // When caches are flushed, a change covering all patches is dispatched, so the whole `id`
        // entry set is invalidated.
        if (IsFlushing(flags) && (flags & DrawFlags.Caches) != 0)
        {
            Dispatch(new(this, PatchKey.All));
        }
    }

    public override void Dispatch(TileVisit change)
    {
        cache.Invalidate(id, change);
        base.Dispatch(change.WithSender(this));
    }

    public override PyramidSourceData Rotate(int rotation)
    {
        if (Rotation == rotation)
        {
            return this;
        }
        else if (Rotation == 0)
        {
            return base.Rotate(rotation);
        }

        PyramidSourceData result = wrapped.AsPyramid().Rotate(rotation);
        Dispose();
        return result;
    }

    protected override void ReleaseResources()
    {
        // Only the reference is dropped here; this view does not dispose the cache.
        this.cache = default;
        base.ReleaseResources();
    }

    protected override Result FillTile(Orientation orientation, int level, int x, int y, ColorBuffer buffer, int offsetX, int offsetY)
    {
        return CacheEvaluator<ColorBuffer>.Evaluate(this.cache, this.wrapped, id, orientation, level, x, y, buffer, offsetX, offsetY);
    }

    protected override bool HasTile(Orientation orientation, int level, int x, int y)
    {
        return CacheUtil.Contains(this.cache, (IRenderTarget)this.wrapped, id, orientation, level, x, y);
    }

    internal CachedView([Borrowed] PyramidSourceData source, int id, PyramidCache cache) : base(source)
    {
        this.id = id;
        this.cache = cache;
    }
}
