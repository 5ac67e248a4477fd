internal sealed partial class HeightmapRegion : IBoundedLayout, IBufferView, IBufferInfo, IOptionSetter, IOptioned
{
    /// <summary>
    /// Coverage value of a fully covered cell. A null height layer counts as this value in every
    /// cell, as Fetch, WriteChannels, MeasureCoverage and IsFullyCovered show. Casting to long
    /// before each coverage product lets two such values be multiplied without overflow.
    /// </summary>
    private const int FullCoverage = 1073741823;

    /// <summary>
    /// One past the highest sample index this region addresses, set in the constructor. Fetch and
    /// Assign ignore indices at or above it. Non-contiguous layers are allocated with exactly this
    /// many samples, so one index reaches the same cell in every layer.
    /// </summary>
    private readonly int bufferLength;
    /// <summary>
    /// Lazily created height raster. Null means every cell is at FullCoverage, and HeightValues
    /// caches its Samples array; both are set or cleared together.
    /// </summary>
    internal IntRaster HeightLayer;
    internal int[] HeightValues;
    /// <summary>
    /// Optional per-cell layers, each paired with its cached Samples array. SetOptions allocates
    /// them when their flag is first added.
    /// </summary>
    internal SignedIntRaster Slopes;
    internal int[] SlopeValues;
    internal SignedIntRaster Tints;
    internal int[] TintValues;
    private readonly int height;
    private double scale;
    /// <summary>
    /// Bit set of enabled layers. SetOptions only ORs new bits in, and most operations intersect
    /// their requested options with it before touching any layer.
    /// </summary>
    private BufferOptions layers;
    internal LongColorRaster Packed;
    private long[] packedValues;
    private readonly int offsetX;
    /// <summary>
    /// Set by Recycle before the region goes back to the pool, and cleared by Normalize.
    /// </summary>
    private bool isDirty;
    private readonly int stride;
    internal ColorBuffer Masks;
    private long[] maskValues;
    /// <summary>
    /// Maps stored slope and tint indices to values and back. MergeFrom converts through it when
    /// adding or subtracting layers.
    /// </summary>
    private VerticalRange curveMap;
    private readonly int width;

    /// <summary>
    /// Returns the field as is and never allocates, unlike Heights.
    /// </summary>
    public IntRaster HeightsIfAllocated => HeightLayer;

    /// <summary>
    /// Allocates the height layer on first access through EnsureHeights, already filled with
    /// FullCoverage. It still returns null when the Height flag is not in Layers, because
    /// EnsureHeights then does nothing.
    /// </summary>
    public IntRaster Heights
    {
        get
        {
            if (HeightLayer != null)
            {
                return HeightLayer;
            }
            EnsureHeights();
            return HeightLayer;
        }
    }
    public SignedIntRaster SlopeGrid => Slopes;

    public SignedIntRaster TintGrid => Tints;

    public double Scale { get => scale; set => scale = value; }
    /// <summary>
    /// True when sample index equals y * width + x with no leading offset. SetOptions and
    /// EnsureHeights then use each raster's own Create instead of building an explicitly strided
    /// raster over a bufferLength array.
    /// </summary>
    public bool IsContiguous => offsetX == 0 && stride == width;
    public bool IsDirty => isDirty;
    public BufferOptions Layers => layers;
    public LongColorRaster PackedGrid => Packed;
    public long ByteSize => ArrayUtil.GetMemorySize(HeightLayer) + ArrayUtil.GetMemorySize(Tints) + ArrayUtil.GetMemorySize(Masks) + ArrayUtil.GetMemorySize(Packed);
    public int OffsetX => offsetX;
    /// <summary>
    /// Width component comes from Scale and height component from the curve map's Quantum, both
    /// narrowed to float.
    /// </summary>
    public AspectRatio Size => new AspectRatio((float)scale, (float)curveMap.Quantum);
    public int Stride => stride;
    public ColorBuffer MaskGrid => Masks;
    public VerticalRange CurveMap { get => curveMap; set => curveMap = value; }

    [Factory]
    public static HeightmapRegion Create(int width, int height, BufferOptions options, bool swap = false)
    {
        if (swap)
        {
            return Create(height, width, options);
        }
        return (HeightmapRegion)regionPool.GetInstance().Rent(width, height, (int)options);
    }

    public void SetOptions(BufferOptions options)
    {
        // Only bits not already enabled count as added. The local options is narrowed to those new
        // bits, so an already-present layer is never reallocated. For example, with Layers = Slope
        // and options = Slope|Tint, added = Tint.
        var previous = layers;
        var added = (int)options & ~(int)layers;
        options = (BufferOptions)added;
        layers = (BufferOptions)((int)previous | added);
        // Every new layer copies this region's layout: a plain raster when contiguous, otherwise a
        // raster over a bufferLength array with the same offsetX and stride. This keeps one index
        // valid across all layers. The Height flag is recorded here but allocated later by
        // EnsureHeights.
        bool contiguous = IsContiguous;
        SignedIntRaster raster;
        if (Slopes == null && (options & BufferOptions.Slope) != 0)
        {
            if (contiguous)
            {
                Slopes = raster = SignedIntRaster.Create(width, height);
                SlopeValues = raster.Samples;
            }
            else
            {
                int[] samples = new int[bufferLength];
                Slopes = raster = new SignedIntRaster(width, height, offsetX, stride, samples);
                SlopeValues = raster.Samples;
            }
        }
        if (Tints == null && (options & BufferOptions.Tint) != 0)
        {
            if (contiguous)
            {
                Tints = raster = SignedIntRaster.Create(width, height);
                TintValues = raster.Samples;
            }
            else
            {
                int[] samples = new int[bufferLength];
                Tints = raster = new SignedIntRaster(width, height, offsetX, stride, samples);
                TintValues = raster.Samples;
            }
        }
        if (Masks == null && (options & BufferOptions.Mask) != 0)
        {
            if (contiguous)
            {
                maskValues = (Masks = ColorBuffer.Create(width, height)).Samples;
            }
            else
            {
                long[] samples = new long[bufferLength];
                maskValues = (Masks = new ColorBuffer(width, height, offsetX, stride, samples)).Samples;
            }
        }
        if (Packed == null && (options & BufferOptions.Packed) != 0)
        {
            LongColorRaster packed;
            if (contiguous)
            {
                Packed = packed = LongColorRaster.Create(width, height);
                packedValues = packed.Samples;
            }
            else
            {
                long[] samples = new long[bufferLength];
                Packed = packed = new LongColorRaster(width, height, offsetX, stride, samples);
                packedValues = packed.Samples;
            }
        }
    }

    public void ApplyTransform(int left, int top, int columns, int rows, ErrorCode transform)
    {
        // Applies the same transform to the same rectangle of every allocated layer. Absent layers
        // are skipped, so a missing height layer stays missing.
        if (HeightLayer != null)
        {
            HeightLayer.Paint(left, top, columns, rows, transform);
        }
        if (Slopes != null)
        {
            Slopes.Paint(left, top, columns, rows, transform);
        }
        if (Tints != null)
        {
            Tints.Paint(left, top, columns, rows, transform);
        }
        if (Masks != null)
        {
            Masks.Paint(left, top, columns, rows, transform);
        }
        if (Packed != null)
        {
            Packed.Paint(left, top, columns, rows, transform);
        }
    }

    public IGridLayout2 GetLayer(BufferOptions layer)
    {
        // Matches only a single flag value. A combined mask such as All falls to the default
        // branch and returns null.
        switch (layer)
        {
            case BufferOptions.Slope:
                return Slopes;

            case BufferOptions.Tint:
                return Tints;

            case BufferOptions.Mask:
                return Masks;

            case BufferOptions.Packed:
                return Packed;

            default:
            {
                if (layer == BufferOptions.Height)
                {
                    // Goes through the Heights property, so asking for the height layer may
                    // allocate it.
                    return Heights;
                }
                break;
            }
        }
        return null;
    }

    public void ResetLayers(bool clear, int columns, int rows, BufferOptions options = BufferOptions.All, int left = 0, int top = 0, int step = 1)
    {
        // Only layers that are both requested and enabled are touched. Nothing happens when none
        // remain or when the rectangle is empty.
        int selected = (int)options & (int)Layers;
        options = (BufferOptions)selected;
        if (selected == 0 || columns <= 0 || rows <= 0)
        {
            return;
        }
        if ((options & BufferOptions.Height) != 0)
        {
            // A non-clearing reset of the whole region drops the height layer, since null already
            // means full coverage everywhere. The old raster is marked dirty before the reference
            // is released.
            if (!clear && left == 0 && top == 0 && columns == Width && rows == Height)
            {
                var heights = HeightLayer;
                HeightLayer = null;
                HeightValues = null;
                if (heights != null)
                {
                    heights.MarkDirty();
                }
            }
            else
            {
                // Clearing needs a real height layer, so one is created first. A non-clearing
                // partial reset instead fills the rectangle with FullCoverage, and does nothing
                // when there is no height layer because those cells already read as full.
                if (clear)
                {
                    EnsureHeights();
                }
                if (HeightLayer != null)
                {
                    if (clear)
                    {
                        HeightLayer.Resize(left, top, columns, rows, step);
                    }
                    else
                    {
                        HeightLayer.FillValue(FullCoverage, left, top, columns, rows, step);
                    }
                }
            }
        }
        // These layers are used without a null check, so each selected one must already be
        // allocated.
        if ((options & BufferOptions.Slope) != 0)
        {
            Slopes.Resize(left, top, columns, rows, step);
        }
        if ((options & BufferOptions.Tint) != 0)
        {
            Tints.Resize(left, top, columns, rows, step);
        }
        if ((options & BufferOptions.Mask) != 0)
        {
            Masks.Resize(left, top, columns, rows, step);
        }
        if ((options & BufferOptions.Packed) != 0)
        {
            Packed.Resize(left, top, columns, rows, step);
        }
    }

    public void CopyLayersFrom(HeightmapRegion other, int columns, int rows, BufferOptions options = BufferOptions.All, int x = 0, int y = 0, int otherX = 0, int otherY = 0, int step = 1, int otherStep = 1, ErrorCode transform = ErrorCode.None)
    {
        // Data flows from this region into other, at (otherX, otherY) in other. Only layers
        // enabled on both sides are copied.
        int selected = (int)options & ((int)Layers & (int)other.Layers);
        options = (BufferOptions)selected;
        if (selected == 0 || columns <= 0 || rows <= 0)
        {
            return;
        }
        if ((options & BufferOptions.Height) != 0)
        {
            // The height raster is copied only when the source rectangle is not uniformly covered.
            // MeasureCoverage returns Covered when there is no height layer, so CopyTo here always
            // has a source. The destination comes from other.Heights, which allocates it if
            // needed.
            if (MeasureCoverage(x, y, columns, rows, step, false) != MirrorMode.Covered)
            {
                HeightLayer.CopyTo(other.Heights, otherX, otherY, columns, rows, x, y, step, otherStep, transform);
            }
            else if (other.HeightLayer != null)
            {
                // A fully covered source only needs the destination filled with FullCoverage, and
                // only when other has a height layer. When the transform swaps axes, the
                // destination rectangle is rows wide and columns high. For example, 3 columns by 5
                // rows becomes 5 by 3.
                if (ResolutionUtil.SwapsAxes(transform))
                {
                    other.HeightLayer.FillValue(FullCoverage, otherX, otherY, rows, columns, otherStep);
                }
                else
                {
                    other.HeightLayer.FillValue(FullCoverage, otherX, otherY, columns, rows, otherStep);
                }
            }
        }
        if ((options & BufferOptions.Slope) != 0)
        {
            // As with ResetLayers, each selected non-height layer must exist on both regions.
            Slopes.CopyTo(other.SlopeGrid, otherX, otherY, columns, rows, x, y, step, otherStep, transform);
        }
        if ((options & BufferOptions.Tint) != 0)
        {
            Tints.CopyTo(other.TintGrid, otherX, otherY, columns, rows, x, y, step, otherStep, transform);
        }
        if ((options & BufferOptions.Mask) != 0)
        {
            Masks.CopyTo(other.MaskGrid, otherX, otherY, columns, rows, x, y, step, otherStep, transform);
        }
        if ((options & BufferOptions.Packed) != 0)
        {
            Packed.CopyTo(other.PackedGrid, otherX, otherY, columns, rows, x, y, step, otherStep, transform);
        }
    }

    public MirrorMode MeasureCoverage(int left = 0, int top = 0, int columns = -1, int rows = -1, int step = 1, bool ignoreNoise = false)
    {
        // Without a height layer every cell is at FullCoverage, so the area is reported as covered
        // without scanning.
        if (HeightLayer == null)
        {
            return MirrorMode.Covered;
        }
        // A negative count means all remaining cells at the given step. For example, Width 100,
        // left 10, step 3 gives 30 columns. A computed or given count of zero or less yields None.
        if (columns < 0)
        {
            columns = (Width - left) / step;
        }
        if (columns <= 0)
        {
            return MirrorMode.None;
        }
        if (rows < 0)
        {
            rows = (Height - top) / step;
        }
        if (rows <= 0)
        {
            return MirrorMode.None;
        }
        MirrorMode result = MirrorMode.None;
        // Samples the rectangle coarse to fine so a mixed area is usually found after few reads.
        // The first pass visits every 128th row and column. Each spacing then adds three
        // interleaved passes offset by half the spacing (columns, rows, then both) before the
        // spacing halves, ending after spacing 2. Every cell is read exactly once if no early
        // return happens.
        int spacing = 128;
        int columnStart, rowStart;
        columnStart = rowStart = 0;
        int low, high;
        // A value above low sets Covered and a value below high sets Uncovered. With ignoreNoise
        // these limits move inward, so cells close to either extreme count as the extreme. Without
        // it, only exact 0 and exact FullCoverage count as a single state.
        if (ignoreNoise)
        {
            low = 2105376;
            high = 1071636447;
        }
        else
        {
            low = 0;
            high = FullCoverage;
        }
        while (true)
        {
            int row = rowStart;
            while (row < rows)
            {
                int rowOffset = HeightLayer.Offset(left, top + row * step);
                int column = columnStart;
                while (column < columns)
                {
                    int value = HeightValues[rowOffset + column * step];
                    if (value > low)
                    {
                        result |= MirrorMode.Covered;
                    }
                    if (value < high)
                    {
                        result |= MirrorMode.Uncovered;
                    }
                    // Once the accumulated flags equal Mixed, no further read can change the
                    // answer, so the scan stops.
                    if (result == MirrorMode.Mixed)
                    {
                        return MirrorMode.Mixed;
                    }
                    column += spacing;
                }
                row += spacing;
            }
            // Advances the sampling phase. Column offset, then row offset, then both offsets use
            // the current half spacing. After the both-offset pass the spacing halves, unless it
            // is already 2, in which case the scan is complete.
            if (columnStart > 0)
            {
                if (rowStart > 0)
                {
                    if (spacing <= 2)
                    {
                        break;
                    }
                    spacing >>= 1;
                    columnStart = spacing >> 1;
                    rowStart = 0;
                }
                else
                {
                    rowStart = columnStart;
                    columnStart = 0;
                }
            }
            else if (rowStart > 0)
            {
                columnStart = rowStart;
            }
            else
            {
                columnStart = spacing >> 1;
            }
        }
        // None here means no cell satisfied either test. With the default limits that cannot
        // happen for any int, so it is reported through TinmanException.Report before returning.
        if (result == MirrorMode.None)
        {
            TinmanException.Report("HeightmapRegion.CoverageFlagsOf", null);
            return MirrorMode.None;
        }
        return result;
    }

    public void Recycle()
    {
        // Marks the region dirty before handing it back to the pool that Create rents from. The
        // caller must not use it afterwards.
        isDirty = true;
        regionPool.GetInstance().Return(this);
    }

    public void FillWith(Sample sample, int left = 0, int top = 0, int columns = -1, int rows = -1, int step = 1)
    {
        // A missing height layer is created only when the sample is not fully covered, because a
        // null layer already represents FullCoverage. Each sample field goes to one layer:
        // Coverage to heights, Displacement to slopes, Elevation to tints, Texture to masks and
        // Material to packed.
        if (HeightLayer == null && sample.Coverage != FullCoverage)
        {
            EnsureHeights();
        }
        if (HeightLayer != null)
        {
            HeightLayer.FillValue(sample.Coverage, left, top, columns, rows, step);
        }
        if (Slopes != null)
        {
            Slopes.FillValue(sample.Displacement, left, top, columns, rows, step);
        }
        if (Tints != null)
        {
            Tints.FillValue(sample.Elevation, left, top, columns, rows, step);
        }
        if (Masks != null)
        {
            Masks.FillValue(sample.Texture, left, top, columns, rows, step);
        }
        if (Packed != null)
        {
            Packed.FillValue(sample.Material, left, top, columns, rows, step);
        }
    }

    public void WriteChannels(ChannelIndex channels, [ArrayParam] Size2[] positions, int[] indices, int start, int count, BufferOptions options = BufferOptions.All)
    {
        // Reads layer values at the given positions into the channel arrays, which is the reverse
        // of what the name suggests. Slot indices[start + i] receives the value for the i-th
        // position. Only layers enabled here and flagged in channels are written.
        int selected = (int)options & ((int)Layers & (int)channels.Flags);
        options = (BufferOptions)selected;
        if (selected == 0 || count == 0)
        {
            return;
        }
        if ((options & BufferOptions.Height) != 0)
        {
            // With no height layer, every requested slot gets FullCoverage instead of a gathered
            // value.
            if (HeightLayer == null)
            {
                for (int i = 0; i < count; i++)
                {
                    channels.Coverages[indices[start + i]] = FullCoverage;
                }
            }
            else
            {
                HeightLayer.Gather(channels.Coverages, positions, indices, start, count);
            }
        }
        if ((options & BufferOptions.Slope) != 0)
        {
            Slopes.Gather(channels.Displacements, positions, indices, start, count);
        }
        if ((options & BufferOptions.Tint) != 0)
        {
            Tints.Gather(channels.Elevations, positions, indices, start, count);
        }
        if ((options & BufferOptions.Mask) != 0)
        {
            Masks.Gather(channels.Textures, positions, indices, start, count);
        }
        if ((options & BufferOptions.Packed) != 0)
        {
            Packed.Gather(channels.Materials, positions, indices, start, count);
        }
    }

    public Sample Fetch(int index)
    {
        // Indices past the addressed range yield Sample.Empty. Missing layers contribute 0, except
        // coverage, which defaults to FullCoverage. Constructor arguments are ordered tint, mask,
        // packed, coverage, slope.
        if (index >= bufferLength)
        {
            return Sample.Empty;
        }
        return new Sample(TintValues == null ? 0 : TintValues[index], maskValues == null ? 0L : maskValues[index], packedValues == null ? 0L : packedValues[index], HeightValues == null ? FullCoverage : HeightValues[index], SlopeValues == null ? 0 : SlopeValues[index]);
    }

    /// <summary>
    /// Example: offsetX 5, stride 10, (x, y) = (2, 3) gives index 37.
    /// </summary>
    public Sample GetCellAt(int x, int y) => Fetch(Offset(x, y));

    public void MultiplyBy(IntRaster factors = null, BufferOptions options = BufferOptions.All)
    {
        // Multiplies layers cell by cell by a coverage-scaled factor raster, where FullCoverage
        // means 1. Without factors, the region's own heights are the factors. With neither, there
        // is nothing to scale by, so the method returns.
        options &= Layers;
        var source = factors ?? HeightLayer;
        if (source == null)
        {
            return;
        }
        var values = source.Samples;
        // Heights are scaled only by a foreign factor raster. Multiplying the height layer by
        // itself is skipped. EnsureHeights first turns a missing layer into all-FullCoverage
        // cells, which then simply take the factor values.
        if ((options & BufferOptions.Height) != 0 && source != HeightLayer)
        {
            EnsureHeights();
            for (int row = 0; row < height; row++)
            {
                // Source and target are indexed separately with their own Offset, because the
                // factor raster may use a different offset and stride.
                int index = Offset(row);
                int sourceIndex = source.Offset(row);
                for (int column = 0; column < width; column++)
                {
                    // The product is computed in long and then divided. For example, a height of
                    // FullCoverage times a factor of 536870911 gives 536870911, about half
                    // coverage.
                    HeightValues[index] = (int)((long)HeightValues[index] * values[sourceIndex++] / FullCoverage);
                    index++;
                }
            }
        }
        if ((options & BufferOptions.Slope) != 0)
        {
            for (int row = 0; row < height; row++)
            {
                int index = Offset(row);
                int sourceIndex = source.Offset(row);
                for (int column = 0; column < width; column++)
                {
                    SlopeValues[index] = (int)((long)SlopeValues[index] * values[sourceIndex++] / FullCoverage);
                    index++;
                }
            }
        }
        if ((options & BufferOptions.Tint) != 0)
        {
            for (int row = 0; row < height; row++)
            {
                int index = Offset(row);
                int sourceIndex = source.Offset(row);
                for (int column = 0; column < width; column++)
                {
                    TintValues[index] = (int)((long)TintValues[index] * values[sourceIndex++] / FullCoverage);
                    index++;
                }
            }
        }
        if ((options & BufferOptions.Mask) != 0)
        {
            for (int row = 0; row < height; row++)
            {
                int index = Offset(row);
                int sourceIndex = source.Offset(row);
                for (int column = 0; column < width; column++)
                {
                    maskValues[index] = PackedColor.Scale(maskValues[index], values[sourceIndex++] / (double)FullCoverage);
                    index++;
                }
            }
        }
        if ((options & BufferOptions.Packed) != 0)
        {
            for (int row = 0; row < height; row++)
            {
                int index = Offset(row);
                int sourceIndex = source.Offset(row);
                for (int column = 0; column < width; column++)
                {
                    // Packed material cells are scaled by blending toward zero, using the factor
                    // reduced through ScaleTo5Bit rather than a fractional multiply.
                    packedValues[index] = MaterialMath.BlendTopFour(packedValues[index], 0L, ChannelScale.ScaleTo5Bit(values[sourceIndex++]), 0);
                    index++;
                }
            }
        }
    }

    /// <summary>
    /// Cell index within every layer's sample array. offsetX is the index of cell (0, 0) and stride
    /// the distance between rows.
    /// </summary>
    public int Offset(int x, int y) => offsetX + y * stride + x;
    public int Offset(int row) => offsetX + row * stride;

    public void RestrictTo(ILayerCanvas canvas, CubemapRect bounds, int factor = 1)
    {
        // Only a canvas whose State is zero restricts this region.
        if (canvas.State != 0)
        {
            return;
        }
        // Trims by the reduced bounds overshoot, divided by factor. For example, a reduced Left of
        // -6 with factor 2 keeps columns from 3 onward. The right and bottom limits are clamped to
        // the last column and row. The area outside the kept rectangle is then filled by
        // ClearOutside.
        CubemapRect reduced = bounds.Reduce(factor);
        int left = MathUtil.Max(0, -reduced.Left / factor);
        int top = MathUtil.Max(0, -reduced.Top / factor);
        int right = MathUtil.Min(width - 1, width - 1 - reduced.Right / factor + canvas.Depth / factor - 1);
        int bottom = MathUtil.Min(height - 1, height - 1 - reduced.Bottom / factor + canvas.Width / factor - 1);
        if (left > right || top > bottom)
        {
            return;
        }
        ClearOutside(left, top, right - left + 1, bottom - top + 1);
    }

    /// <summary>
    /// Fills everything outside the rectangle by copying its edge column or row outward within this
    /// same region via CopyLayersFrom. Columns are filled first over the full height. The row
    /// passes then copy rows that already hold the widened edges, so corner cells take the nearest
    /// corner value of the rectangle.
    /// </summary>
    public void ClearOutside(int left, int top, int columns, int rows)
    {
        int right = left + columns - 1;
        int bottom = top + rows - 1;
        for (int column = 0; column < left; column++)
        {
            CopyLayersFrom(this, 1, height, layers, left, 0, column, 0, 1, 1, ErrorCode.None);
        }
        for (int column = right + 1; column < width; column++)
        {
            CopyLayersFrom(this, 1, height, layers, right, 0, column, 0, 1, 1, ErrorCode.None);
        }
        for (int row = 0; row < top; row++)
        {
            CopyLayersFrom(this, width, 1, layers, 0, top, 0, row, 1, 1, ErrorCode.None);
        }
        for (int row = bottom + 1; row < height; row++)
        {
            CopyLayersFrom(this, width, 1, layers, 0, bottom, 0, row, 1, 1, ErrorCode.None);
        }
    }

    public void QuantizeCoverage()
    {
        // Rounds partial coverage to the level given by ScaleTo5Bit followed by ScaleTo85. Cells
        // at exactly 0 or FullCoverage, and cells already on a level, are left alone.
        if (HeightValues == null)
        {
            return;
        }
        for (int row = 0; row < height; row++)
        {
            int index = Offset(row);
            for (int column = 0; column < width; column++)
            {
                int coverage = HeightValues[index];
                if (coverage == FullCoverage || coverage == 0)
                {
                    index++;
                    continue;
                }
                int rounded = ChannelScale.ScaleTo85(ChannelScale.ScaleTo5Bit(coverage));
                if (coverage == rounded)
                {
                    index++;
                    continue;
                }
                HeightValues[index] = rounded;
                // Tint and slope are rescaled by rounded / coverage so they keep the same
                // proportion to the new coverage. For example, coverage 400 rounded to 300 turns a
                // tint of 80 into 60.
                if (TintValues != null)
                {
                    TintValues[index] = (int)((long)TintValues[index] * rounded / coverage);
                }
                if (SlopeValues != null)
                {
                    SlopeValues[index] = (int)((long)SlopeValues[index] * rounded / coverage);
                }
                index++;
            }
        }
    }

    public void Normalize()
    {
        // Only clears the dirty flag that Recycle sets. Sample data is not changed.
        isDirty = false;
    }

    public void Assign(int index, Sample sample, BufferOptions options = BufferOptions.All)
    {
        // Out-of-range indices are ignored. A sample with partial coverage first materializes the
        // height layer so that its coverage can be stored.
        if (index >= bufferLength)
        {
            return;
        }
        if (!sample.IsFullCoverage && HeightLayer == null)
        {
            EnsureHeights();
        }
        // Each layer is written only when it exists and its flag is in options. Missing layers are
        // never created here apart from heights.
        if (HeightLayer != null && (options & BufferOptions.Height) != 0)
        {
            HeightValues[index] = sample.Coverage;
        }
        if (Slopes != null && (options & BufferOptions.Slope) != 0)
        {
            SlopeValues[index] = sample.Displacement;
        }
        if (Tints != null && (options & BufferOptions.Tint) != 0)
        {
            TintValues[index] = sample.Elevation;
        }
        if (Masks != null && (options & BufferOptions.Mask) != 0)
        {
            maskValues[index] = sample.Texture;
        }
        if (Packed != null && (options & BufferOptions.Packed) != 0)
        {
            packedValues[index] = sample.Material;
        }
    }

    public void SetCellAt(int x, int y, Sample sample, BufferOptions options = BufferOptions.All) => Assign(Offset(x, y), sample, options);

    public void Layout(int x, int y, IMatchTest<Rect> test = null)
    {
        // The height layer is laid out without a null check, so this call needs it allocated. The
        // other layers follow only when present, and the region's full width and height are then
        // passed to RectClipper with the optional test.
        HeightLayer.Layout(x, y);
        if (Slopes != null)
        {
            Slopes.Layout(x, y);
        }
        if (Tints != null)
        {
            Tints.Layout(x, y);
        }
        if (Packed != null)
        {
            Packed.Layout(x, y);
        }
        if (Masks != null)
        {
            Masks.Layout(x, y);
        }
        RectClipper.ClipRect(x, y, width, height, test);
    }

    public HeightmapRegion Subregion(int left, int top, int columns, int rows)
    {
        // Asking for the whole region returns this instance rather than a new one.
        if (left == 0 && top == 0 && columns == width && rows == height)
        {
            return this;
        }
        // Each existing layer is cropped to the rectangle, and missing layers stay missing.
        IntRaster heights = HeightLayer == null ? null : (IntRaster)(HeightLayer).Crop(left, top, columns, rows);
        SignedIntRaster slopes = Slopes == null ? null : (SignedIntRaster)(Slopes).Crop(left, top, columns, rows);
        SignedIntRaster tints = Tints == null ? null : (SignedIntRaster)(Tints).Crop(left, top, columns, rows);
        ColorBuffer masks = Masks == null ? null : (ColorBuffer)(Masks).Crop(left, top, columns, rows);
        LongColorRaster packed = Packed == null ? null : (LongColorRaster)(Packed).Crop(left, top, columns, rows);
        // The subregion keeps this stride and takes Offset(left, top) as its offsetX, so its
        // Offset(0, 0) equals this region's Offset(left, top). For example, with offsetX 0 and
        // stride 64, (2, 3) gives 194. Scale and curve map are carried over.
        HeightmapRegion region = new HeightmapRegion(columns, rows, Offset(left, top), stride, layers, heights, tints, masks, packed, slopes);
        region.CurveMap = curveMap;
        region.Scale = scale;
        return region;
    }

    public void BlendFrom(AffineMatrix transform, HeightmapRegion other, BufferOptions options = BufferOptions.All, int otherX = 0, int otherY = 0, int otherColumns = -1, int otherRows = -1, int x = 0, int y = 0, int columns = -1, int rows = -1)
    {
        // Negative sizes mean the rest of the respective region from the given origin. Only the
        // other region's rectangle is checked for being empty.
        if (otherColumns < 0)
        {
            otherColumns = other.Width - otherX;
        }
        if (columns < 0)
        {
            columns = Width - x;
        }
        if (otherRows < 0)
        {
            otherRows = other.Height - otherY;
        }
        if (rows < 0)
        {
            rows = Height - y;
        }
        if (otherColumns <= 0 || otherRows <= 0)
        {
            return;
        }
        // Despite the name, every call writes into other: each selected layer of this region is
        // transformed into other's matching layer.
        int selected = (int)options & (int)Layers;
        options = (BufferOptions)selected;
        if (selected == 0)
        {
            return;
        }
        if ((options & BufferOptions.Height) != 0)
        {
            // Without a source height layer the source is fully covered, so the other region's
            // rectangle is reset to full coverage instead of being transformed.
            if (HeightLayer == null)
            {
                other.ResetLayers(false, otherColumns, otherRows, BufferOptions.Height, otherX, otherY);
            }
            else
            {
                // The flag passed to TransformInto is true for the int layers and false for the
                // mask and packed layers.
                HeightLayer.TransformInto(transform, true, other.Heights, otherX, otherY, otherColumns, otherRows, x, y, columns, rows);
            }
        }
        if ((options & BufferOptions.Slope) != 0)
        {
            Slopes.TransformInto(transform, true, other.Slopes, otherX, otherY, otherColumns, otherRows, x, y, columns, rows);
        }
        if ((options & BufferOptions.Tint) != 0)
        {
            Tints.TransformInto(transform, true, other.Tints, otherX, otherY, otherColumns, otherRows, x, y, columns, rows);
        }
        if ((options & BufferOptions.Mask) != 0)
        {
            Masks.TransformInto(transform, false, other.Masks, otherX, otherY, otherColumns, otherRows, x, y, columns, rows);
        }
        if ((options & BufferOptions.Packed) != 0)
        {
            Packed.TransformInto(transform, false, other.Packed, otherX, otherY, otherColumns, otherRows, x, y, columns, rows);
        }
    }

    internal HeightmapRegion(int width, int height, int offsetX, int stride, BufferOptions layers, IntRaster heights, SignedIntRaster tints, ColorBuffer masks, LongColorRaster packed, SignedIntRaster slopes)
    {
        this.width = width;
        this.height = height;
        this.offsetX = offsetX;
        this.stride = stride;
        this.layers = layers;
        HeightLayer = heights;
        Tints = tints;
        Masks = masks;
        Packed = packed;
        Slopes = slopes;
        // Example: offsetX 5, height 3, stride 10, width 4 gives 5 + 20 + 4 = 29, one past the
        // last cell index 28.
        bufferLength = offsetX + (height - 1) * stride + width;
        // Sample arrays are cached next to their rasters so hot loops index them directly. A null
        // raster leaves its cache null.
        HeightValues = heights == null ? null : heights.Samples;
        TintValues = tints == null ? null : tints.Samples;
        maskValues = masks == null ? null : masks.Samples;
        packedValues = packed == null ? null : packed.Samples;
        SlopeValues = slopes == null ? null : slopes.Samples;
        // New regions start with unit scale and the full vertical range.
        scale = 1d;
        curveMap = VerticalRange.Full;
    }

    private static void ResampleColors([ArrayParam] long[] source, int sourceIndex, int sourceStride, [ArrayParam] long[] target, int targetIndex, int targetStride, int startX, int startY, int step, int columns, int rows, bool smooth)
    {
        // Loads a 4x4 neighbourhood whose top-left sample is at sourceIndex. After four reads the
        // index has advanced by 3, so adding sourceStride - 3 moves it to the start of the next
        // source row.
        long p00 = source[sourceIndex++], p01 = source[sourceIndex++], p02 = source[sourceIndex++], p03 = source[sourceIndex];
        sourceIndex += sourceStride - 3;
        long p10 = source[sourceIndex++], p11 = source[sourceIndex++], p12 = source[sourceIndex++], p13 = source[sourceIndex];
        sourceIndex += sourceStride - 3;
        long p20 = source[sourceIndex++], p21 = source[sourceIndex++], p22 = source[sourceIndex++], p23 = source[sourceIndex];
        sourceIndex += sourceStride - 3;
        long p30 = source[sourceIndex++], p31 = source[sourceIndex++], p32 = source[sourceIndex++], p33 = source[sourceIndex];
        // Reduced so that, after a row has written columns values, adding it lands on the start of
        // the next target row.
        targetStride -= columns;
        for (int row = 0; row < rows; row++)
        {
            // Fractions come from the fixed-point position shifted right by 6. For example, with
            // step 1048576, startY 1048576 and row 1, fy = 2097152 >> 6 = 32768.
            int fy = startY + row * step >> 6;
            if (smooth)
            {
                for (int column = 0; column < columns; column++)
                {
                    int fx = startX + column * step >> 6;
                    target[targetIndex++] = InterpolationFilters.SplineInterpolate(InterpolationFilters.SplineInterpolate(p00, p01, p02, p03, fx), InterpolationFilters.SplineInterpolate(p10, p11, p12, p13, fx), InterpolationFilters.SplineInterpolate(p20, p21, p22, p23, fx), InterpolationFilters.SplineInterpolate(p30, p31, p32, p33, fx), fy);
                }
            }
            else if (fy == 0)
            {
                for (int column = 0; column < columns; column++)
                {
                    int fx = startX + column * step >> 6;
                    target[targetIndex++] = InterpolationFilters.CubicInterpolate(p10, p11, p12, p13, fx);
                }
            }
            else
            {
                for (int column = 0; column < columns; column++)
                {
                    int fx = startX + column * step >> 6;
                    // A zero horizontal fraction likewise needs only a vertical pass over column
                    // 1. Otherwise four horizontal results are interpolated vertically.
                    target[targetIndex++] = fx == 0 ? InterpolationFilters.CubicInterpolate(p01, p11, p21, p31, fy) : InterpolationFilters.CubicInterpolate(InterpolationFilters.CubicInterpolate(p00, p01, p02, p03, fx), InterpolationFilters.CubicInterpolate(p10, p11, p12, p13, fx), InterpolationFilters.CubicInterpolate(p20, p21, p22, p23, fx), InterpolationFilters.CubicInterpolate(p30, p31, p32, p33, fx), fy);
                }
            }
            targetIndex += targetStride;
        }
    }

    /// <summary>
    /// Same neighbourhood walk and fraction scheme as ResampleColors, but blends packed material
    /// values through MaterialMath. The smooth path uses the rounded mixer.
    /// </summary>
    private static void ResampleMaterials([ArrayParam] long[] source, int sourceIndex, int sourceStride, [ArrayParam] long[] target, int targetIndex, int targetStride, int startX, int startY, int step, int columns, int rows, bool smooth)
    {
        long p00 = source[sourceIndex++], p01 = source[sourceIndex++], p02 = source[sourceIndex++], p03 = source[sourceIndex];
        sourceIndex += sourceStride - 3;
        long p10 = source[sourceIndex++], p11 = source[sourceIndex++], p12 = source[sourceIndex++], p13 = source[sourceIndex];
        sourceIndex += sourceStride - 3;
        long p20 = source[sourceIndex++], p21 = source[sourceIndex++], p22 = source[sourceIndex++], p23 = source[sourceIndex];
        sourceIndex += sourceStride - 3;
        long p30 = source[sourceIndex++], p31 = source[sourceIndex++], p32 = source[sourceIndex++], p33 = source[sourceIndex];
        targetStride -= columns;
        for (int row = 0; row < rows; row++)
        {
            int fy = startY + row * step >> 6;
            if (smooth)
            {
                for (int column = 0; column < columns; column++)
                {
                    int fx = startX + column * step >> 6;
                    target[targetIndex++] = MaterialMath.MixFourRounded(MaterialMath.MixFourRounded(p00, p01, p02, p03, fx), MaterialMath.MixFourRounded(p10, p11, p12, p13, fx), MaterialMath.MixFourRounded(p20, p21, p22, p23, fx), MaterialMath.MixFourRounded(p30, p31, p32, p33, fx), fy);
                }
            }
            else if (fy == 0)
            {
                for (int column = 0; column < columns; column++)
                {
                    target[targetIndex++] = MaterialMath.MixFour(p10, p11, p12, p13, startX + column * step >> 6);
                }
            }
            else
            {
                for (int column = 0; column < columns; column++)
                {
                    int fx = startX + column * step >> 6;
                    target[targetIndex++] = fx == 0 ? MaterialMath.MixFour(p01, p11, p21, p31, fy) : MaterialMath.MixFour(MaterialMath.MixFour(p00, p01, p02, p03, fx), MaterialMath.MixFour(p10, p11, p12, p13, fx), MaterialMath.MixFour(p20, p21, p22, p23, fx), MaterialMath.MixFour(p30, p31, p32, p33, fx), fy);
                }
            }
            targetIndex += targetStride;
        }
    }

    /// <summary>
    /// Same neighbourhood walk and fractions for int layers. Only the smooth path clamps, to the
    /// range from minimum to FullCoverage; the non-smooth result is stored unclamped.
    /// </summary>
    private static void ResampleInts([ArrayParam] int[] source, int sourceIndex, int sourceStride, [ArrayParam] int[] target, int targetIndex, int targetStride, int startX, int startY, int step, int columns, int rows, bool smooth, int minimum)
    {
        int p00 = source[sourceIndex++], p01 = source[sourceIndex++], p02 = source[sourceIndex++], p03 = source[sourceIndex];
        sourceIndex += sourceStride - 3;
        int p10 = source[sourceIndex++], p11 = source[sourceIndex++], p12 = source[sourceIndex++], p13 = source[sourceIndex];
        sourceIndex += sourceStride - 3;
        int p20 = source[sourceIndex++], p21 = source[sourceIndex++], p22 = source[sourceIndex++], p23 = source[sourceIndex];
        sourceIndex += sourceStride - 3;
        int p30 = source[sourceIndex++], p31 = source[sourceIndex++], p32 = source[sourceIndex++], p33 = source[sourceIndex];
        targetStride -= columns;
        for (int row = 0; row < rows; row++)
        {
            int fy = startY + row * step >> 6;
            for (int column = 0; column < columns; column++)
            {
                int fx = startX + column * step >> 6;
                if (smooth)
                {
                    target[targetIndex++] = MathUtil.Clamp(InterpolationFilters.SplineInterpolate(InterpolationFilters.SplineInterpolate(p00, p01, p02, p03, fx), InterpolationFilters.SplineInterpolate(p10, p11, p12, p13, fx), InterpolationFilters.SplineInterpolate(p20, p21, p22, p23, fx), InterpolationFilters.SplineInterpolate(p30, p31, p32, p33, fx), fy), minimum, FullCoverage);
                }
                else
                {
                    target[targetIndex++] = InterpolationFilters.CubicInterpolate(InterpolationFilters.CubicInterpolate(p00, p01, p02, p03, fx), InterpolationFilters.CubicInterpolate(p10, p11, p12, p13, fx), InterpolationFilters.CubicInterpolate(p20, p21, p22, p23, fx), InterpolationFilters.CubicInterpolate(p30, p31, p32, p33, fx), fy);
                }
            }
            targetIndex += targetStride;
        }
    }

    internal void MergeFrom(HeightmapRegion other, BufferOptions options, VerticalRange range, ColorOperation colorMode, ScalarOperation mode)
    {
        if ((options & BufferOptions.Height) != 0)
        {
            // If the other region has no height layer it is fully covered, so merging by maximum
            // makes this region fully covered too. That is done by dropping this height layer.
            if (other.HeightLayer == null)
            {
                ResetLayers(false, width, height, BufferOptions.Height);
            }
            else if (HeightLayer != null)
            {
                int[] otherHeights = other.HeightLayer.Samples;
                for (int row = 0; row < height; row++)
                {
                    int index = Offset(row);
                    int otherIndex = other.Offset(row);
                    for (int column = 0; column < width; column++)
                    {
                        HeightValues[index] = MathUtil.Max(HeightValues[index], otherHeights[otherIndex++]);
                        index++;
                    }
                }
            }
        }
        if ((options & BufferOptions.Slope) != 0)
        {
            // Both values are converted through their own region's curve map and added, or
            // subtracted when mode is Subtract. The result is mapped back to an index through the
            // given range.
            VerticalRange current = CurveMap, incoming = other.CurveMap;
            int[] otherSlopes = other.SlopeGrid.Samples;
            for (int row = 0; row < height; row++)
            {
                int index = Offset(row);
                int otherIndex = other.Offset(row);
                for (int column = 0; column < width; column++)
                {
                    double delta = incoming.ValueAt(otherSlopes[otherIndex++]);
                    if (mode == ScalarOperation.Subtract)
                    {
                        delta *= -1d;
                    }
                    SlopeValues[index] = range.ToIndex(current.ValueAt(SlopeValues[index]) + delta);
                    index++;
                }
            }
        }
        if ((options & BufferOptions.Tint) != 0)
        {
            VerticalRange current = CurveMap, incoming = other.CurveMap;
            int[] otherTints = other.TintGrid.Samples;
            for (int row = 0; row < height; row++)
            {
                int index = Offset(row);
                int otherIndex = other.Offset(row);
                for (int column = 0; column < width; column++)
                {
                    double delta = incoming.ValueAt(otherTints[otherIndex++]);
                    if (mode == ScalarOperation.Subtract)
                    {
                        delta *= -1d;
                    }
                    TintValues[index] = range.ToIndex(current.ValueAt(TintValues[index]) + delta);
                    index++;
                }
            }
        }
        if ((options & BufferOptions.Mask) != 0)
        {
            long[] otherMasks = other.MaskGrid.Samples;
            for (int row = 0; row < height; row++)
            {
                int index = Offset(row);
                int otherIndex = other.Offset(row);
                // The colour operation is chosen once per row. Any mode other than Add, Subtract
                // or Multiply uses Blend.
                switch (colorMode)
                {
                    case ColorOperation.Add:
                        for (int column = 0; column < width; column++)
                        {
                            maskValues[index] = PackedColor.AddChannels(maskValues[index], otherMasks[otherIndex++]);
                            index++;
                        }
                        break;

                    case ColorOperation.Subtract:
                        for (int column = 0; column < width; column++)
                        {
                            maskValues[index] = PackedColor.SubtractSaturated(maskValues[index], otherMasks[otherIndex++]);
                            index++;
                        }
                        break;

                    case ColorOperation.Multiply:
                        for (int column = 0; column < width; column++)
                        {
                            maskValues[index] = PackedColor.Multiply(maskValues[index], otherMasks[otherIndex++]);
                            index++;
                        }
                        break;

                    default:
                        for (int column = 0; column < width; column++)
                        {
                            maskValues[index] = PackedColor.Blend(maskValues[index], otherMasks[otherIndex++]);
                            index++;
                        }
                        break;
                }
            }
        }
        if ((options & BufferOptions.Packed) != 0)
        {
            long[] otherPacked = other.PackedGrid.Samples;
            for (int row = 0; row < height; row++)
            {
                int index = Offset(row);
                int otherIndex = other.Offset(row);
                for (int column = 0; column < width; column++)
                {
                    long value = otherPacked[otherIndex++];
                    // An incoming material whose channel sum reaches 255 replaces the cell. A
                    // lighter one is blended over the existing value with weight 255 minus its
                    // sum. For example, a sum of 200 blends with weight 55.
                    int weight = MaterialMath.SumChannels(value);
                    if (weight < 255)
                    {
                        value = MaterialMath.BlendTopFour(packedValues[index], value, 255 - weight, 255);
                    }
                    packedValues[index] = value;
                    index++;
                }
            }
        }
    }

    private void EnsureHeights()
    {
        // Does nothing when the layer exists or the Height flag is not enabled, so callers must
        // still check HeightLayer afterwards.
        if (HeightLayer != null || (layers & BufferOptions.Height) == 0)
        {
            return;
        }
        // The new layer uses the same layout as the other layers. It is filled with FullCoverage,
        // so materializing it does not change what any cell reads as.
        if (IsContiguous)
        {
            HeightLayer = IntRaster.Create(width, height);
        }
        else
        {
            int[] samples = new int[bufferLength];
            HeightLayer = new IntRaster(width, height, offsetX, stride, samples);
        }
        HeightValues = HeightLayer.Samples;
        HeightLayer.FillValue(FullCoverage, 0, 0, -1, -1, 1);
    }

    /// <summary>
    /// Scales the target rectangle's slope and tint values by each cell's coverage through
    /// Sample.ScaleBound, then clamps coverage to the range from 0 to FullCoverage. Each layer is
    /// indexed with its own raster's Offset.
    /// </summary>
    private void ApplyCoverage(int left, int top, int columns, int rows)
    {
        if (HeightValues == null)
        {
            return;
        }
        for (int row = 0; row < rows; row++)
        {
            int heightIndex = HeightLayer.Offset(left, top + row);
            if (SlopeValues != null)
            {
                int index = Slopes.Offset(left, top + row);
                for (int column = 0; column < columns; column++)
                {
                    SlopeValues[index] = Sample.ScaleBound(HeightValues[heightIndex + column], SlopeValues[index]);
                    index++;
                }
            }
            if (TintValues != null)
            {
                int index = Tints.Offset(left, top + row);
                for (int column = 0; column < columns; column++)
                {
                    TintValues[index] = Sample.ScaleBound(HeightValues[heightIndex + column], TintValues[index]);
                    index++;
                }
            }
            for (int column = 0; column < columns; column++)
            {
                HeightValues[heightIndex] = MathUtil.Clamp(HeightValues[heightIndex], 0, FullCoverage);
                heightIndex++;
            }
        }
    }

    internal bool IsFullyCovered(int left = 0, int top = 0, int columns = -1, int rows = -1)
    {
        // No height layer means every cell is fully covered. Negative sizes extend to the edges,
        // and the first cell below FullCoverage ends the scan with false.
        if (HeightValues == null)
        {
            return true;
        }
        if (columns < 0)
        {
            columns = Width - left;
        }
        if (rows < 0)
        {
            rows = Height - top;
        }
        for (int row = 0; row < rows; row++)
        {
            int index = Offset(left, top + row);
            for (int column = 0; column < columns; column++)
            {
                if (HeightValues[index++] < FullCoverage)
                {
                    return false;
                }
            }
        }
        return true;
    }

    internal void CopyRegion(int sourceIndex, HeightmapRegion target, int x, int y, int columns, int rows, int startX, int startY, int ratio, bool smooth)
    {
        // Source positions are fixed-point with step as the increment per target cell. For
        // example, ratio 4 gives step 1048576, and startX 1 then starts at 1048576. sourceIndex
        // must be the top-left of the 4x4 source neighbourhood.
        int step = 4194304 / ratio;
        if ((layers & BufferOptions.Height) != 0)
        {
            if (HeightValues == null)
            {
                // A source without heights is fully covered, so the target rectangle is reset to
                // full coverage. Otherwise the target's height layer is fetched through Heights,
                // which may allocate it. Coverage is clamped at 0 and slopes and tints at
                // -FullCoverage.
                target.ResetLayers(false, columns, rows, BufferOptions.Height, x, y);
            }
            else
            {
                ResampleInts(HeightValues, sourceIndex, stride, target.Heights.Samples, target.Offset(x, y), target.stride, startX * step, startY * step, step, columns, rows, smooth, 0);
            }
        }
        if ((layers & BufferOptions.Slope) != 0)
        {
            ResampleInts(SlopeValues, sourceIndex, stride, target.SlopeValues, target.Offset(x, y), target.stride, startX * step, startY * step, step, columns, rows, smooth, -FullCoverage);
        }
        if ((layers & BufferOptions.Tint) != 0)
        {
            ResampleInts(TintValues, sourceIndex, stride, target.TintValues, target.Offset(x, y), target.stride, startX * step, startY * step, step, columns, rows, smooth, -FullCoverage);
        }
        // Coverage is applied to the resampled slopes and tints in the target before the colour
        // layers are resampled.
        target.ApplyCoverage(x, y, columns, rows);
        if ((layers & BufferOptions.Mask) != 0)
        {
            ResampleColors(maskValues, sourceIndex, stride, target.maskValues, target.Offset(x, y), target.stride, startX * step, startY * step, step, columns, rows, smooth);
        }
        if ((layers & BufferOptions.Packed) != 0)
        {
            ResampleMaterials(packedValues, sourceIndex, stride, target.packedValues, target.Offset(x, y), target.stride, startX * step, startY * step, step, columns, rows, smooth);
        }
    }

    internal void CopyFrom(HeightmapRegion other, int otherX, int otherY, int x, int y, int columns, int rows, BufferOptions options = BufferOptions.All, bool blend = false)
    {
        // A region without a height layer takes other's rectangle through a plain layer copy when
        // blending is requested. Otherwise it is left unchanged.
        if (HeightValues == null)
        {
            if (blend)
            {
                other.CopyLayersFrom(this, columns, rows, options, otherX, otherY, x, y);
            }
            return;
        }
        int selected = (int)options & ((int)layers & (int)other.layers);
        options = (BufferOptions)selected;
        if (selected == 0)
        {
            return;
        }
        // Each layer is combined row by row using this region's current HeightValues. Heights are
        // merged last, so every other layer sees the coverage from before this call.
        if ((options & BufferOptions.Slope) != 0)
        {
            for (int row = 0; row < rows; row++)
            {
                Sample.BlendInts(other.SlopeValues, other.Offset(otherX, otherY + row), HeightValues, SlopeValues, Offset(x, y + row), columns, blend);
            }
        }
        if ((options & BufferOptions.Tint) != 0)
        {
            for (int row = 0; row < rows; row++)
            {
                Sample.BlendInts(other.TintValues, other.Offset(otherX, otherY + row), HeightValues, TintValues, Offset(x, y + row), columns, blend);
            }
        }
        if ((options & BufferOptions.Mask) != 0)
        {
            for (int row = 0; row < rows; row++)
            {
                Sample.MixLongs(other.maskValues, other.Offset(otherX, otherY + row), HeightValues, maskValues, Offset(x, y + row), columns, blend);
            }
        }
        if ((options & BufferOptions.Packed) != 0)
        {
            for (int row = 0; row < rows; row++)
            {
                Sample.BlendLongs(other.packedValues, other.Offset(otherX, otherY + row), HeightValues, packedValues, Offset(x, y + row), columns, blend);
            }
        }
        if ((options & BufferOptions.Height) != 0)
        {
            for (int row = 0; row < rows; row++)
            {
                Sample.MixInts(other.HeightValues, other.Offset(otherX, otherY + row), HeightValues, Offset(x, y + row), columns, blend);
            }
        }
    }

    internal void PackAlpha()
    {
        // Only runs when both a height layer and the Mask flag are present.
        if (HeightLayer == null || (Layers & BufferOptions.Mask) == 0)
        {
            return;
        }
        for (int row = 0; row < height; row++)
        {
            int index = Offset(row);
            int heightIndex = HeightLayer.Offset(row);
            for (int column = 0; column < width; column++)
            {
                long color = maskValues[index];
                // The mask's 16-bit alpha is multiplied by coverage, and the low 48 bits of the
                // colour are kept. For example, alpha 65535 at half coverage becomes about 32767.
                long alpha = (long)PackedColor.GetAlpha16(color) * HeightValues[heightIndex++] / FullCoverage;
                maskValues[index++] = color & 281474976710655L | alpha << 48;
            }
        }
    }

    internal void MultiplyScalar(int factor, BufferOptions options = BufferOptions.All)
    {
        // A factor at or above FullCoverage would leave every value unchanged, so nothing is done.
        // A factor of zero or below clears the enabled layers through ResetLayers.
        if (factor >= FullCoverage)
        {
            return;
        }
        if (factor <= 0)
        {
            ResetLayers(true, width, height, options);
            return;
        }
        options &= Layers;
        if ((options & BufferOptions.Height) != 0)
        {
            // A missing height layer is first created at FullCoverage, so every cell ends up equal
            // to the factor.
            EnsureHeights();
            for (int row = 0; row < height; row++)
            {
                int index = Offset(row);
                for (int column = 0; column < width; column++)
                {
                    HeightValues[index] = (int)((long)HeightValues[index] * factor / FullCoverage);
                    index++;
                }
            }
        }
        if ((options & BufferOptions.Slope) != 0)
        {
            for (int row = 0; row < height; row++)
            {
                int index = Offset(row);
                for (int column = 0; column < width; column++)
                {
                    SlopeValues[index] = (int)((long)SlopeValues[index] * factor / FullCoverage);
                    index++;
                }
            }
        }
        if ((options & BufferOptions.Tint) != 0)
        {
            for (int row = 0; row < height; row++)
            {
                int index = Offset(row);
                for (int column = 0; column < width; column++)
                {
                    TintValues[index] = (int)((long)TintValues[index] * factor / FullCoverage);
                    index++;
                }
            }
        }
        if ((options & BufferOptions.Mask) != 0)
        {
            for (int row = 0; row < height; row++)
            {
                int index = Offset(row);
                for (int column = 0; column < width; column++)
                {
                    maskValues[index] = PackedColor.Scale(maskValues[index], factor / (double)FullCoverage);
                    index++;
                }
            }
        }
        if ((options & BufferOptions.Packed) != 0)
        {
            for (int row = 0; row < height; row++)
            {
                int index = Offset(row);
                // The factor is reduced with ScaleTo5Bit and used to blend each packed material
                // cell toward zero, as in MultiplyBy.
                int scaled = ChannelScale.ScaleTo5Bit(factor);
                for (int column = 0; column < width; column++)
                {
                    packedValues[index] = MaterialMath.BlendTopFour(packedValues[index], 0L, scaled, 0);
                    index++;
                }
            }
        }
    }

    /// <summary>
    /// Shared pool through which Create rents regions and Recycle returns them.
    /// </summary>
    private static readonly SingletonBase<RegionPoolOwner> regionPool = new DefaultSingleton<RegionPoolOwner>();
}
