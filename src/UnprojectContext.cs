using System;

/// <summary>
/// Fills one cube tile of a <see cref="PixelPyramid"/> by sampling its flat source pyramid: each
/// target pixel centre is turned into a cube direction, mapped into the source grid and read from
/// the source tile of a level matching the pixel footprint. Blocks of the tile are split into
/// quadrants until each reads a single source tile. One context per thread, taken from a pool.
/// </summary>
internal sealed class UnprojectContext
{
    private const double GridSize = 1073741824.0;

    private readonly PixelPyramid owner;

    private ColorBuffer target;
    private int targetX;
    private int targetY;
    private Orientation face;
    private int level;
    private int tileX;
    private int tileY;

    private ColorBuffer sourceTile;
    private int sourceLevel = -1;
    private int sourceX;
    private int sourceY;
    private bool sourceValid;

    private int written;
    private int skipped;

    /// <summary>When false, the first pixel without source data ends the sampling (TileAbortException).</summary>
    public bool SkipTransparent;

    /// <summary>True on the second pass, after an early end.</summary>
    public bool Retried;

    /// <summary>True when a source tile read was aborted; the tile cannot be completed.</summary>
    public bool Aborted { get; private set; }

    /// <summary>No pixel got source data.</summary>
    public bool IsEmpty => written == 0;

    /// <summary>Some pixels got no source data.</summary>
    public bool IsPartial => skipped > 0;

    public UnprojectContext(PixelPyramid owner)
    {
        this.owner = owner;
    }

    /// <summary>Starts a tile: the target buffer is cleared at the offset and all counts reset.</summary>
    public void Begin(Orientation face, int level, int x, int y, ColorBuffer target, int offsetX, int offsetY)
    {
        this.face = face;
        this.level = level;
        this.tileX = x;
        this.tileY = y;
        this.target = target;
        this.targetX = offsetX;
        this.targetY = offsetY;
        Retried = false;
        Aborted = false;
        Reset();
    }

    /// <summary>Clears what a pass wrote, so the tile can be sampled again.</summary>
    public void Reset()
    {
        written = 0;
        skipped = 0;
        int size = owner.TileSize + 2 * owner.Padding;
        target.FillValue(0L, targetX, targetY, size, size, 1);
    }

    /// <summary>
    /// Samples the block of 2^depth pixels on a side at (x, y) of the tile; blocks on the tile
    /// border also cover the padding beyond it.
    /// </summary>
    public void Sample(int depth, int x, int y)
    {
        int tile = owner.TileSize;
        int pad = owner.Padding;
        int size = 1 << depth;
        int x0 = x == 0 ? -pad : x;
        int y0 = y == 0 ? -pad : y;
        int x1 = x + size >= tile ? tile + pad : x + size;
        int y1 = y + size >= tile ? tile + pad : y + size;

        Vector3 a = ToSource(x0, y0);
        Vector3 b = ToSource(x1 - 1, y0);
        Vector3 c = ToSource(x0, y1 - 1);
        Vector3 d = ToSource(x1 - 1, y1 - 1);

        if (depth > 0 && (a.IsNaN || b.IsNaN || c.IsNaN || d.IsNaN))
        {
            Split(depth, x, y);
            return;
        }

        int srcLevel = ChooseLevel(x0, y0);
        if (depth > 0)
        {
            // A block is read at once only when all its corners fall into one source tile.
            double scale = (double)((long)owner.source.Top << srcLevel) / GridSize;
            int tx = (int)MathUtil.Floor(a.X * scale / owner.source.Top);
            int ty = (int)MathUtil.Floor(a.Y * scale / owner.source.Top);
            if (!SameTile(b, scale, tx, ty) || !SameTile(c, scale, tx, ty) || !SameTile(d, scale, tx, ty))
            {
                Split(depth, x, y);
                return;
            }
        }

        for (int py = y0; py < y1; py++)
        {
            for (int px = x0; px < x1; px++)
            {
                SamplePixel(px, py, srcLevel);
            }
        }
    }

    private void Split(int depth, int x, int y)
    {
        int half = 1 << depth - 1;
        Sample(depth - 1, x, y);
        Sample(depth - 1, x + half, y);
        Sample(depth - 1, x, y + half);
        Sample(depth - 1, x + half, y + half);
    }

    private bool SameTile(Vector3 point, double scale, int tx, int ty)
    {
        return (int)MathUtil.Floor(point.X * scale / owner.source.Top) == tx && (int)MathUtil.Floor(point.Y * scale / owner.source.Top) == ty;
    }

    /// <summary>The source grid position of the centre of tile pixel (x, y); NaN where it has none.</summary>
    private Vector3 ToSource(int x, int y)
    {
        return ToSource(owner.primaryResolution, x, y);
    }

    private Vector3 ToSource(ITransformPair transform, int x, int y)
    {
        double pixel = (double)(1073741824 >> level) / owner.TileSize;
        double u = tileX * (double)(1073741824 >> level) + (x + 0.5) * pixel;
        double v = tileY * (double)(1073741824 >> level) + (y + 0.5) * pixel;
        Vector3 direction = CubemapMath.FaceCoordToVector(u, v, face, 1073741824);
        return transform.Apply(direction.X, direction.Y, direction.Z);
    }

    /// <summary>
    /// The source level whose pixels are about as large as the target pixel at (x, y); the finest
    /// level unless minifying is on.
    /// </summary>
    private int ChooseLevel(int x, int y)
    {
        int finest = owner.source.Height - 1;
        if (!owner.minify)
        {
            return finest;
        }
        Vector3 p = ToSource(owner.fallbackResolution, x, y);
        Vector3 px = ToSource(owner.fallbackResolution, x + 1, y);
        Vector3 py = ToSource(owner.fallbackResolution, x, y + 1);
        double footprint = MathUtil.Max(MathUtil.Sqrt((px.X - p.X) * (px.X - p.X) + (px.Y - p.Y) * (px.Y - p.Y)), MathUtil.Sqrt((py.X - p.X) * (py.X - p.X) + (py.Y - p.Y) * (py.Y - p.Y)));
        if (!MathUtil.IsFinite(footprint) || footprint <= 0.0)
        {
            return finest;
        }
        // Level L has Top << L pixels over the 2^30 grid.
        double levels = MathUtil.Log2(GridSize / (footprint * owner.source.Top));
        return MathUtil.Clamp((int)MathUtil.Ceiling(levels), 0, finest);
    }

    private void SamplePixel(int x, int y, int srcLevel)
    {
        Vector3 s = ToSource(x, y);
        long color = 0L;
        bool found = false;
        if (!s.IsNaN)
        {
            int top = owner.source.Top;
            long count = (long)top << srcLevel;
            double fx = s.X * count / GridSize;
            double fy = s.Y * count / GridSize;
            if (fx >= 0.0 && fy >= 0.0 && fx < count && fy < count)
            {
                int tx = (int)(fx / top);
                int ty = (int)(fy / top);
                if (LoadTile(srcLevel, tx, ty))
                {
                    int pad = owner.source.Left;
                    double bx = fx - (double)tx * top + pad;
                    double by = fy - (double)ty * top + pad;
                    color = owner.magnify ? sourceTile.SampleBilinear(bx, by) : sourceTile.GetPixel((int)bx, (int)by);
                    found = PackedColor.GetAlpha16(color) != 0;
                }
            }
        }
        if (!found)
        {
            if (!SkipTransparent)
            {
                throw new TileAbortException();
            }
            skipped++;
            return;
        }
        written++;
        target.SetPixel(targetX + x + owner.Padding, targetY + y + owner.Padding, color);
    }

    /// <summary>Reads source tile (level, x, y) unless it is the one already held; false when it has no data.</summary>
    private bool LoadTile(int srcLevel, int x, int y)
    {
        if (srcLevel == sourceLevel && x == sourceX && y == sourceY)
        {
            return sourceValid;
        }
        PyramidSourceData source = owner.source;
        int size = source.Top + 2 * source.Left;
        if (sourceTile == null || sourceTile.Width4 != size)
        {
            sourceTile = ColorBuffer.Create(size, size);
        }
        sourceLevel = srcLevel;
        sourceX = x;
        sourceY = y;
        sourceValid = false;
        Result result = source.RenderAt(source.Layer.PrimaryFace, srcLevel, x, y, sourceTile, 0, 0);
        switch (result)
        {
            case Result.Aborted:
                // The tile is read again on the next request.
                sourceLevel = -1;
                Aborted = true;
                throw new TileAbortException();
            case Result.Missing: // also Nothing
            case Result.None:
            case Result.Blank:
            case Result.Void:
            case Result.Failed: // also Failure and Error
                return false;
        }
        sourceValid = true;
        return true;
    }
}
