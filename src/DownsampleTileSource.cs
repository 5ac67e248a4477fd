/// <summary>
/// Re-tiles a wrapped pyramid to a different tile size by moving between its levels. levelDelta is
/// the base-2 log of the ratio between the new tile size and the wrapped one, and it is positive
/// when tiles grow. A larger tile is assembled from a square of wrapped tiles at a deeper level. A
/// smaller tile is cut from one wrapped tile at a coarser level. Levels coarser than the wrapped
/// root are made by downsampling the root tile. HasTile follows the same three cases as FillTile.
/// </summary>
internal sealed class DownsampleTileSource : DelegatingLayer<PyramidSourceData> {
    private readonly int levelDelta;
    public override ConfigValue ToConfig() {
        return PyramidNodeSchema.Instance.Get().TileSchema.CreateConfig().NewInstance().SetConfigured("source", (IFactory)wrapped).SetLong("tile", (long)tileSize).Resolve(this);
    }
    /// <summary>
    /// Asking the wrapped source for the new size directly makes this wrapper redundant, so it is
    /// disposed once the replacement has been obtained.
    /// </summary>
    public override PyramidSourceData Scale(int value) {
        if (tileSize == value) {
            return this;
        }
        PyramidSourceData result = wrapped.AsPyramid().Scale(value);
        Dispose();
        return result;
    }
    protected override Result FillTile(Orientation face, int level, int x, int y, ColorBuffer target, int offsetX, int offsetY) {
        ColorBuffer buffer;
        Result result;
        int mask;
        // Equal tile sizes give levelDelta 0 and one sub-tile. Example: levelDelta 1 turns tile
        // (3,2) at level 4 into wrapped tiles x 6–7, y 4–5 at level 5, each placed at a multiple
        // of the wrapped tile size. The result is Missing when no sub-tile had data, Empty when
        // some existed but none rendered, and Ok when any did. Aborted stops at once.
        if (levelDelta >= 0) {
            x <<= levelDelta;
            y <<= levelDelta;
            int count = 1 << levelDelta;
            level += levelDelta;
            bool missing = true;
            bool empty = true;
            for (int row = 0; row < count; row++) {
                for (int col = 0; col < count; col++) {
                    int left = offsetX + wrapped.Top * col;
                    int top = offsetY + wrapped.Top * row;
                    switch (((IRenderSurface<ColorBuffer>)wrapped).RenderAt(face, level, x + col, y + row, target, left, top)) {
                    case Result.Aborted:
                        return Result.Aborted;
                    case Result.Missing:
                        target.Resize(left, top, wrapped.Top, wrapped.Top, 1);
                        continue;
                    case Result.Empty:
                        target.Resize(left, top, wrapped.Top, wrapped.Top, 1);
                        missing = false;
                        continue;
                    case Result.Ok:
                        break;
                    default:
                        continue;
                    }
                    missing = empty = false;
                }
            }
            if (!missing) {
                if (!empty) {
                    return Result.Ok;
                }
                return Result.Empty;
            }
            return Result.Missing;
        }
        buffer = ColorBuffer.Create(wrapped.Top, wrapped.Top);
        // Example: wrapped tiles of 256 and tileSize 128 give levelDelta -1. Output tile (5,3) at
        // level 4 reads wrapped tile (2,1) at level 3, and x & 1 and y & 1 pick the quadrant at
        // offset (128,128).
        if (level >= -levelDelta) {
            mask = (1 << -levelDelta) - 1;
            result = ((IRenderSurface<ColorBuffer>)wrapped).RenderAt(face, level + levelDelta, x >> -levelDelta, y >> -levelDelta, buffer, 0, 0);
            if (result < Result.Ok) {
                buffer.MarkDirty();
                return result;
            }
            if (result == Result.Ok) {
                buffer.CopyTo((SampleBuffer<long>)target, offsetX, offsetY, tileSize, tileSize, (x & mask) * tileSize, (y & mask) * tileSize, 1, 1, ErrorCode.None);
            }
            buffer.MarkDirty();
            return result;
        }
        // For output levels coarser than the wrapped root, the root tile is downsampled once per
        // level of difference, e.g. twice for level 0 when levelDelta is -2. mask then picks the
        // sub-tile at the requested level.
        if ((result = ((IRenderSurface<ColorBuffer>)wrapped).RenderAt(face, 0, 0, 0, buffer, 0, 0)) != Result.Ok) {
            buffer.MarkDirty();
            return result;
        }
        mask = (1 << level) - 1;
        for (int step = level; step < -levelDelta; step++) {
            buffer.Downsample(buffer, PlanTier.Default, true);
        }
        buffer.CopyTo((SampleBuffer<long>)target, offsetX, offsetY, tileSize, tileSize, (x & mask) * tileSize, (y & mask) * tileSize, 1, 1, ErrorCode.None);
        buffer.MarkDirty();
        return Result.Ok;
    }
    protected override bool HasTile(Orientation face, int level, int x, int y) {
        if (levelDelta >= 0) {
            x <<= levelDelta;
            y <<= levelDelta;
            int count = 1 << levelDelta;
            level += levelDelta;
            for (int row = 0; row < count; row++) {
                for (int col = 0; col < count; col++) {
                    if (((IRenderTarget)wrapped).Contains(face, level, x + col, y + row)) {
                        return true;
                    }
                }
            }
            return false;
        }
        if (level >= -levelDelta) {
            return ((IRenderTarget)wrapped).Contains(face, level + levelDelta, x >> -levelDelta, y >> -levelDelta);
        }
        return ((IRenderTarget)wrapped).Contains(face, 0, 0, 0);
    }
    internal DownsampleTileSource([Borrowed] PyramidSourceData source, int tile) : base(source, source.Layer.State, tile, source.Width, 0) {
        levelDelta = tile > source.Top ? MathUtil.Log2((long)(tile / source.Top)) : -MathUtil.Log2((long)(source.Top / tile));
    }
}
