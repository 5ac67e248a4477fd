/// <summary>
/// Serves pyramid levels deeper than its wrapped source by spline-interpolating the source's
/// deepest level, and passes shallower requests straight through. FillTile finds the source tile
/// that covers a requested tile and copies it into a scratch buffer, with as much neighbouring data
/// as the interpolation footprint needs. Where no neighbour exists, it replicates edges, then
/// resamples into the caller's buffer. HasTile uses the same parent mapping. Clip and Scale rebuild
/// on the wrapped source and dispose this layer, so the returned object replaces it.
/// </summary>
internal sealed class DownsampledLevel : DelegatingLayer<PyramidSourceData>
{
    /// <summary>
    /// Deepest level the wrapped source holds, set to its Height minus one; every deeper level is
    /// interpolated from this one.
    /// </summary>
    private readonly int baseLevel;

    public override ConfigValue ToConfig()
    {
        return PyramidNodeSchema.Instance.Get().SizeSchema.CreateConfig().NewInstance().SetConfigured("source", (IFactory)base.wrapped)
            .SetLong("size", size)
            .Resolve(this);
    }

    public override PyramidSourceData Clip(int newSize)
    {
        if (size == newSize)
        {
            return this;
        }
        // The clip is applied to the wrapped pyramid, and this layer is disposed afterwards, so
        // callers must use only the returned object.
        PyramidSourceData result = base.wrapped.AsPyramid().Clip(newSize);
        Dispose();
        return result;
    }

    public override PyramidSourceData Scale(int newTileSize)
    {
        if (tileSize == newTileSize)
        {
            return this;
        }
        // Scaling the source may change its size, so the result is clipped back to this layer's
        // size before this layer is disposed.
        PyramidSourceData result = base.wrapped.AsPyramid().Scale(newTileSize).Clip(size);
        Dispose();
        return result;
    }

    protected override Result FillTile(Orientation span, int level, int tx, int ty, ColorBuffer data, int destx, int desty)
    {
        if (level <= baseLevel)
        {
            return wrapped.RenderAt(span, level, tx, ty, data, destx, desty);
        }
        // Each source tile covers 2^shift by 2^shift tiles here, and mask selects this tile's
        // place inside it: with shift 1 and tx 5 the parent column is 2, and x below is 1 times
        // tileSize.
        int shift = level - baseLevel;
        int mask = (1 << shift) - 1;
        int half = 1 << (shift - 1);
        // Positions below are 16.16 fixed point, and half and fraction offset each output pixel
        // inside its source pixel: shift 2 gives half 2, adding half a source pixel, and fraction
        // 8192, an eighth of one.
        int fraction = 32768 >> shift;
        // In flat layout a neighbour is fetched only where one exists inside the 2^baseLevel-tile
        // grid; otherwise neighbours are always requested and their keys are normalized.
        bool flat = Layout.Mode == SwitchState.Off;
        int padLeft = !flat || (tx >> shift) > 0 ? tileSize : 0;
        int padTop = !flat || (ty >> shift) > 0 ? tileSize : 0;
        int padRight = !flat || (tx >> shift) + 1 < (1 << baseLevel) ? tileSize : 0;
        int padBottom = !flat || (ty >> shift) + 1 < (1 << baseLevel) ? tileSize : 0;
        int sourceX = tx;
        int sourceY = ty;
        int x = (tx & mask) * tileSize;
        int y = (ty & mask) * tileSize;
        int edge;
        // The kernel reads from two samples before to one after the integer source position, so a
        // side is padded only where that reach leaves the parent tile. A fetchable side keeps
        // tileSize, otherwise just the overshoot. With tileSize 256, shift 1 and odd tx, x is 256,
        // the left reach (257>>1)-2=126 needs nothing, and the right reach 257 needs padRight of
        // at least 2.
        if ((edge = ((x + half) >> shift) - 2) < 0)
        {
            padLeft = MathUtil.Max(-edge, padLeft);
        }
        else
        {
            padLeft = 0;
        }
        if ((edge = ((y + half) >> shift) - 2) < 0)
        {
            padTop = MathUtil.Max(-edge, padTop);
        }
        else
        {
            padTop = 0;
        }
        if ((edge = ((x + tileSize - 1 + half) >> shift) + 1) >= tileSize)
        {
            padRight = MathUtil.Max(edge - tileSize + 1, padRight);
        }
        else
        {
            padRight = 0;
        }
        if ((edge = ((y + tileSize - 1 + half) >> shift) + 1) >= tileSize)
        {
            padBottom = MathUtil.Max(edge - tileSize + 1, padBottom);
        }
        else
        {
            padBottom = 0;
        }
        ColorBuffer buffer = ColorBuffer.Create(tileSize + padLeft + padRight, tileSize + padTop + padBottom);
        bool noData = true;
        bool allEmpty = true;
        // Cells run from -1 to 1 in a direction only where that pad is a full tile wide; a
        // narrower pad is not fetched and is filled by edge replication below.
        for (int row = -padTop / tileSize; row < padBottom / tileSize + 1; row++)
        {
            for (int column = -padLeft / tileSize; column < padRight / tileSize + 1; column++)
            {
                PatchKey key = new PatchKey(span, baseLevel, (sourceX >> shift) + column, (sourceY >> shift) + row);
                // Normalize rewrites the key in place, and the value it returns is passed to Paint
                // for that cell.
                ErrorCode transform = key.Normalize(out key);
                int cellX = padLeft + column * tileSize;
                int cellY = padTop + row * tileSize;
                // Failed aborts the whole tile; Ok paints the cell; Blank and None both reset the
                // cell, but only None keeps the tile counted as empty.
                switch (wrapped.Render(key, buffer, cellX, cellY))
                {
                case Result.Failed:
                    buffer.MarkDirty();
                    return Result.Failed;
                case Result.Ok:
                    noData = (allEmpty = false);
                    buffer.Paint(cellX, cellY, tileSize, tileSize, transform);
                    continue;
                case Result.Blank:
                    allEmpty = false;
                    buffer.Resize(cellX, cellY, tileSize, tileSize, 1);
                    continue;
                case Result.None:
                    break;
                default:
                    continue;
                }
                buffer.Resize(cellX, cellY, tileSize, tileSize, 1);
            }
        }
        // All cells None gives None, and no Ok cell gives Blank, so interpolation runs only when
        // at least one cell had data.
        if (allEmpty)
        {
            buffer.MarkDirty();
            return Result.None;
        }
        if (noData)
        {
            buffer.MarkDirty();
            return Result.Blank;
        }
        // Each partial pad is filled column by column or row by row from the outermost painted
        // column or row beside it, so the kernel reads replicated edge samples.
        if (padLeft > 0 && padLeft < tileSize)
        {
            for (int column = 0; column < padLeft; column++)
            {
                buffer.CopyTo(buffer, column, 0, 1, buffer.Height4, padLeft, 0, 1, 1, ErrorCode.None);
            }
        }
        if (padTop > 0 && padTop < tileSize)
        {
            for (int row = 0; row < padTop; row++)
            {
                buffer.CopyTo(buffer, 0, row, buffer.Width4, 1, 0, padTop, 1, 1, ErrorCode.None);
            }
        }
        if (padRight > 0 && padRight < tileSize)
        {
            for (int column = 0; column < padRight; column++)
            {
                buffer.CopyTo(buffer, buffer.Width4 - 1 - column, 0, 1, buffer.Height4, buffer.Width4 - 1 - padRight, 0, 1, 1, ErrorCode.None);
            }
        }
        if (padBottom > 0 && padBottom < tileSize)
        {
            for (int row = 0; row < padBottom; row++)
            {
                buffer.CopyTo(buffer, 0, buffer.Height4 - 1 - row, buffer.Width4, 1, 0, buffer.Height4 - 1 - padBottom, 1, 1, ErrorCode.None);
            }
        }
        long[] source = buffer.Samples;
        long[] target = data.Samples;
        for (int row = 0; row < tileSize; row++)
        {
            int targetIndex = data.Offset(destx, desty + row);
            // v is the 16.16 source row of output row y+row: its integer part, less two and
            // shifted by padTop, picks the first kernel row, and its low 16 bits plus fraction
            // give the vertical weight; u does the same per column.
            int v = (int)((((long)y + (long)row + half) << 16) >> shift);
            int fractionY = (v & 0xFFFF) + fraction;
            int sourceIndex = buffer.Offset((v >> 16) + padTop - 2) + padLeft - 2;
            for (int column = 0; column < tileSize; column++)
            {
                int u = (int)((((long)x + (long)column + half) << 16) >> shift);
                target[targetIndex++] = InterpolationFilters.SplineInterpolate(source, sourceIndex + (u >> 16), 1, buffer.RowStride, (u & 0xFFFF) + fraction, fractionY);
            }
        }
        buffer.MarkDirty();
        return Result.Ok;
    }

    protected override bool HasTile(Orientation span, int level, int tx, int ty)
    {
        if (level <= baseLevel)
        {
            return wrapped.Contains(span, level, tx, ty);
        }
        int shift = level - baseLevel;
        // A deeper tile exists wherever its parent tile at baseLevel exists.
        tx >>= shift;
        ty >>= shift;
        return wrapped.Contains(span, baseLevel, tx, ty);
    }

    internal DownsampledLevel([Borrowed] PyramidSourceData source, int base_offset)
        : base(source, source.Layer.Mode, source.Top, base_offset, 0)
    {
        baseLevel = source.Height - 1;
    }
}
