/// <summary>
/// Shades each pixel by how much of its sky the surrounding terrain blocks. OcclusionNode builds an
/// OcclusionMap over the canvas heights and writes one gray, opaque color per sample. OcclusionMap
/// pads the heights into a power-of-two square and builds min and max pyramids over it. For each
/// pixel it casts 16 directions, walking a quadtree down from the top pyramid level and pruning
/// boxes that the ray misses, that lie beyond the range, or whose highest point can't beat the
/// steepest slope found so far. Each direction's steepest slope becomes its occluded fraction, and
/// the shade is one minus their mean.
/// </summary>
internal sealed class OcclusionNode : PixelNodeBase
{
    private readonly int pad;
    private readonly int range;

    public override ConfigValue ToConfig()
    {
        return PixelSchema.Instance.GetInstance().OcclusionSchema.Prototype().NewInstance()
            .SetLong("pad", (long)pad)
            .SetLong("range", (long)range)
            .Resolve(this);
    }

    public override BufferOptions Flags => BufferOptions.Elevation;

    /// <summary>
    /// Reports pad, capped by range when range is positive. For example, pad 8 with range 5 gives
    /// 5, and with range 0 gives 8.
    /// </summary>
    public override int Extent
    {
        get
        {
            if (range <= 0)
                return pad;

            return MathUtil.Min(range, pad);
        }
    }

    protected override void Evaluate(RenderTarget target, ColorBuffer buffer)
    {
        var heights = target.Canvas.TintGrid;
        // A range of 0 bounds the search by the target's squared diagonal, width squared plus
        // height squared; otherwise range squared is used.
        var map = new OcclusionMap(heights, target.Canvas.Size.Multiply(target.Scale, 1f).Numerator, range == 0 ? target.Width * target.Width + target.Height * target.Height : range * range);

        buffer.Resize(0, 0, -1, -1, 1);
        // The loops cover the height grid's Width4 and Height4 rather than the target size.
        for (var y = 0; y < heights.Height4; y++)
        {
            for (var x = 0; x < heights.Width4; x++)
            {
                var shade = map.SampleOcclusion(x, y);
                buffer.Samples[buffer.Offset(x, y)] = PackedColor.FromFloats(shade, shade, shade, 1f);
            }
        }
    }

    internal OcclusionNode(int pad, int range)
    {
        this.pad = pad;
        this.range = range;
    }
}

/// <summary>
/// Holds the pyramids plus the per-sample state: the center, the direction and the steepest slope.
/// SampleOcclusion and SampleDirection set that state before Traverse reads it, so one map can
/// sample only one point at a time.
/// </summary>
internal sealed class OcclusionMap
{
    private double maxSlope;
    private int centerHeight;
    private readonly int levelCount;
    private readonly SignedIntRaster[] maxLevels;
    private readonly SignedIntRaster[] minLevels;
    private readonly int offsetX;
    private readonly int offsetY;
    private readonly int rangeSquared;
    private readonly int size;
    private readonly double scale;
    private int centerX;
    private int dirX;
    private int centerY;
    private int dirY;

    internal OcclusionMap(SignedIntRaster heights, double scale, int rangeSquared)
    {
        this.scale = scale;
        this.rangeSquared = rangeSquared;
        // For heights of 300 by 200, size is 512 and levelCount is 10, covering levels from 512
        // down to 1. The grid sits at offsets 106 and 156, so it is centered in the square.
        size = MathUtil.NextPowerOfTwo(MathUtil.Max(heights.Width4, heights.Height4));
        levelCount = MathUtil.Log2((long)size) + 1;
        offsetX = size - heights.Width4 >> 1;
        offsetY = size - heights.Height4 >> 1;

        minLevels = new SignedIntRaster[levelCount];
        maxLevels = new SignedIntRaster[levelCount];
        // Level 0 is a single raster shared by both pyramids. It is filled with -1073741823 before
        // the heights are copied in, so the padding reads as very low ground.
        minLevels[0] = maxLevels[0] = SignedIntRaster.Create(size, size);
        maxLevels[0].FillValue(-1073741823, 0, 0, -1, -1, 1);
        heights.CopyTo(maxLevels[0], offsetX, offsetY, -1, -1, 0, 0, 1, 1, ErrorCode.None);

        for (var level = 1; level < levelCount; level++)
        {
            var levelSize = size >> level;
            minLevels[level] = SignedIntRaster.Create(levelSize, levelSize);
            maxLevels[level] = SignedIntRaster.Create(levelSize, levelSize);

            for (var y = 0; y < levelSize; y++)
            {
                for (var x = 0; x < levelSize; x++)
                {
                    var lower = minLevels[level];
                    // Each coarser cell keeps the min or the max of its 2 by 2 children, so a cell
                    // at level k bounds the level 0 block whose corner is its x and y shifted left
                    // by k.
                    lower.Samples[lower.Offset(x, y)] = Reduce(minLevels[level - 1], x, y, false);

                    var upper = maxLevels[level];
                    upper.Samples[upper.Offset(x, y)] = Reduce(maxLevels[level - 1], x, y, true);
                }
            }
        }
    }

    private static int Reduce(SignedIntRaster source, int x, int y, bool maximum)
    {
        var samples = source.Samples;
        var topLeft = samples[source.Offset(x << 1, y << 1)];
        var topRight = samples[source.Offset(x << 1 | 1, y << 1)];
        var bottomLeft = samples[source.Offset(x << 1, y << 1 | 1)];
        var bottomRight = samples[source.Offset(x << 1 | 1, y << 1 | 1)];

        if (maximum)
            return MathUtil.Max(MathUtil.Max(topLeft, topRight), MathUtil.Max(bottomLeft, bottomRight));

        return MathUtil.Min(MathUtil.Min(topLeft, topRight), MathUtil.Min(bottomLeft, bottomRight));
    }

    /// <summary>
    /// Tests a box of cells, in coordinates relative to the center, against the ray from the origin
    /// in direction (dx, dy). It returns -1 when the box contains the origin, 0 when the ray misses
    /// the box or meets it beyond the range, and 1 when the ray hits it within range. Negative
    /// directions are mirrored together with the box, so both components can be treated as
    /// non-negative.
    /// </summary>
    internal static int IsVisible(int dx, int dy, int minX, int minY, int maxX, int maxY, int rangeSquared)
    {
        if (0 >= minX && 0 <= maxX && 0 >= minY && 0 <= maxY)
            return -1;

        if (dx < 0)
        {
            dx = -dx;
            var swap = minX;
            minX = -maxX;
            maxX = -swap;
        }

        if (dy < 0)
        {
            dy = -dy;
            var swap = minY;
            minY = -maxY;
            maxY = -swap;
        }

        // This checks entry through the near vertical edge x = minX. For dx 2, dy 1 and a box of
        // 4..7 by 1..3, product is 4, (4+2)/2 = 3 is at least 1, and 4/2 = 2 is at most 3, so the
        // ray hits. With rangeSquared 25 the entry point (4, 2) gives 16+4 = 20, which is within
        // range; with rangeSquared 16, 0 is returned.
        if (dx > 0 && minX > 0)
        {
            var product = dy * minX;
            if ((product + dx) / dx >= minY && product / dx <= maxY)
            {
                if (rangeSquared > 0)
                {
                    var along = (product + (dx >> 1)) / dx;
                    if (along * along + minX * minX > rangeSquared)
                        return 0;
                }

                return 1;
            }
        }

        // The same test through the near horizontal edge y = minY, which covers steep and vertical
        // directions.
        if (dy > 0 && minY > 0)
        {
            var product = dx * minY;
            if ((product + dy) / dy >= minX && product / dy <= maxX)
            {
                if (rangeSquared > 0)
                {
                    var along = (product + (dy >> 1)) / dy;
                    if (along * along + minY * minY > rangeSquared)
                        return 0;
                }

                return 1;
            }
        }

        if (0 < minY || 0 > maxY || 0 < minX || 0 > maxX)
            return 0;

        return 1;
    }

    /// <summary>
    /// maxSlope holds the squared slope, height squared over distance squared. Comparing height
    /// squared with distance times maxSlope avoids a division until a new maximum is found, and
    /// points below the center are ignored.
    /// </summary>
    private void UpdateSlope(long distanceSquared, int heightDelta)
    {
        if (heightDelta < 0)
            return;

        var rise = (double)heightDelta * (double)heightDelta;
        var current = distanceSquared * maxSlope;
        if (rise > current)
            maxSlope = rise / distanceSquared;
    }

    /// <summary>
    /// Traverse calls this with the box's highest height. A false result means no point in the box
    /// can raise maxSlope, which includes the case where even that height is below the center.
    /// </summary>
    private bool ExceedsSlope(long distanceSquared, int heightDelta)
    {
        if (heightDelta < 0)
            return false;

        return (double)heightDelta * (double)heightDelta > distanceSquared * maxSlope;
    }

    /// <summary>
    /// The 16 directions are the 8 neighbours plus 8 knight-move offsets, and each yields a value
    /// from 0 to 1. If every direction returned 0.5, the total would be 8 and the result 1 - 8/16 =
    /// 0.5; flat, open ground gives 1.
    /// </summary>
    internal float SampleOcclusion(int x, int y)
    {
        centerX = x + offsetX;
        centerY = y + offsetY;
        centerHeight = minLevels[0].Samples[minLevels[0].Offset(centerX, centerY)];

        var total = SampleDirection(centerX + 1, centerY);
        total += SampleDirection(centerX + 2, centerY + 1);
        total += SampleDirection(centerX + 1, centerY + 1);
        total += SampleDirection(centerX + 1, centerY + 2);
        total += SampleDirection(centerX, centerY + 1);
        total += SampleDirection(centerX - 1, centerY + 2);
        total += SampleDirection(centerX - 1, centerY + 1);
        total += SampleDirection(centerX - 2, centerY + 1);
        total += SampleDirection(centerX - 1, centerY);
        total += SampleDirection(centerX - 2, centerY - 1);
        total += SampleDirection(centerX - 1, centerY - 1);
        total += SampleDirection(centerX - 1, centerY - 2);
        total += SampleDirection(centerX, centerY - 1);
        total += SampleDirection(centerX + 1, centerY - 2);
        total += SampleDirection(centerX + 1, centerY - 1);
        total += SampleDirection(centerX + 2, centerY - 1);

        return (float)(1d - total / 16d);
    }

    private double SampleDirection(int x, int y)
    {
        dirX = x - centerX;
        dirY = y - centerY;
        maxSlope = 0d;
        // The root box spans the whole padded square in center-relative coordinates, which matches
        // the single cell (0, 0) of the top level.
        Traverse(-centerX, -centerY, size - 1 - centerX, size - 1 - centerY, levelCount - 1, 0, 0);

        // Turns the steepest slope, multiplied by scale, into an angle expressed as a fraction of
        // a right angle. A scaled slope of 1 is 45 degrees and gives 0.5.
        return MathUtil.Clamp(MathUtil.Atan(MathUtil.Sqrt(maxSlope) * scale) / 1.5707963267948966, 0d, 1d);
    }

    private void Traverse(int minX, int minY, int maxX, int maxY, int level, int cellX, int cellY)
    {
        var visible = IsVisible(dirX, dirY, minX, minY, maxX, maxY, rangeSquared);
        // Boxes that the ray misses or that lie out of range are dropped, and so is the center
        // cell itself. A box containing the center above level 0 is still split.
        if (visible == 0 || visible == -1 && level == 0)
            return;

        long minX2 = minX * minX;
        long minY2 = minY * minY;
        var nearNear = minX2 + minY2;

        if (level == 0)
        {
            // At level 0 the box is one cell, so its offset from the center gives its distance.
            // The center cell returns earlier, so this distance is never zero.
            UpdateSlope(nearNear, minLevels[0].Samples[minLevels[0].Offset(minX + centerX, minY + centerY)] - centerHeight);
            return;
        }

        long maxX2 = maxX * maxX;
        long maxY2 = maxY * maxY;
        var farNear = maxX2 + minY2;
        var nearFar = minX2 + maxY2;
        var farFar = maxX2 + maxY2;

        var cell = maxLevels[level];
        // Skips the box when even its highest cell, at its nearest point, can't raise the
        // current slope.
        var nearestX = minX > 0 ? minX : maxX < 0 ? -maxX : 0;
        var nearestY = minY > 0 ? minY : maxY < 0 ? -maxY : 0;
        if (!ExceedsSlope((long)nearestX * nearestX + (long)nearestY * nearestY, cell.Samples[cell.Offset(cellX, cellY)] - centerHeight))
            return;

        // The arithmetic shift floors, so a box of -3..4 splits into -3..0 and 1..4. The child
        // cell indices double, and the low bit selects the upper half.
        var midX = minX + maxX >> 1;
        var midY = minY + maxY >> 1;
        level--;
        cellX <<= 1;
        cellY <<= 1;

        // SortOrder packs the visiting order of the four quadrants, two bits per step, keyed by
        // the four corner distances of the parent box.
        var order = ArrayUtil.SortOrder(nearNear, farNear, nearFar, farFar);
        for (var i = 0; i < 4; i++)
        {
            switch (order >> i * 2 & 3)
            {
                case 0:
                    Traverse(minX, minY, midX, midY, level, cellX, cellY);
                    break;
                case 1:
                    Traverse(midX + 1, minY, maxX, midY, level, cellX | 1, cellY);
                    break;
                case 2:
                    Traverse(minX, midY + 1, midX, maxY, level, cellX, cellY | 1);
                    break;
                default:
                    Traverse(midX + 1, midY + 1, maxX, maxY, level, cellX | 1, cellY | 1);
                    break;
            }
        }
    }
}
