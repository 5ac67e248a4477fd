using System.Runtime.CompilerServices;

/// <summary>Represents a 2D surface of non-negative integer values.</summary>
internal sealed class IntRaster : IntSampleBuffer
{
    /// <summary>
    /// Samples span 0 to 0x3fffffff and map onto the 24-bit scanline range 0 to 0xffffff.
    /// </summary>
    public static readonly ColorMapping ValueRange = new ColorMapping(0, 0x3fffffff, 0, 0xffffff);
    private static readonly SingletonBase<IntRasterFactory> Pool = new DefaultSingleton<IntRasterFactory>();

    /// <summary>
    /// Initializes a new instance of this object using the specified source as the basis.
    /// </summary>
    /// <param name="rowCount">The number of rows to allocate in the pixels.</param>
    /// <param name="columnCount">The number of columns to allocate in the pixels.</param>
    /// <param name="offsetRow">The initial row offset to propagate to the pixels.</param>
    /// <param name="pitch">The initial matrix pitch to propagate to the pixels.</param>
    /// <param name="pixels">The wrapped pixel array.</param>
    internal IntRaster(int rowCount, int columnCount, int offsetRow, int pitch, int[] pixels)
        : base(rowCount, columnCount, offsetRow, pitch, 1, pixels)
    {
        this.ColorMap = ValueRange;
    }

    /// <summary>
    /// Identifies the format of the pixel memory.
    /// </summary>
    public override RenderFlags2 Format
    {
        get { return RenderFlags2.Scalar; }
    }

    /// <summary>Acquires an instance of this type.</summary>
    /// <param name="rowCount">The number of rows to allocate in the pixels.</param>
    /// <param name="columnCount">The number of columns to allocate in the pixels.</param>
    /// <returns>The acquired instance.</returns>
    [Factory]
    public static IntRaster Create(int rowCount, int columnCount)
    {
        return (IntRaster) Pool.GetInstance().Rent(rowCount, columnCount, 0);
    }

    /// <summary>Releases the current intance back to the localized pool.</summary>
    public override void MarkDirty()
    {
        base.MarkDirty();
        // The base call runs first, then the instance goes back to the pool, so it must not be
        // used after this call.
        Pool.GetInstance().Return(this);
    }

    /// <summary>Inverts every value against the upper end of the value range.</summary>
    public void Invert2()
    {
        for (var i = 0; i < RowCount; i++)
        {
            var j = Offset(i);

            for (var k = 0; k < ColumnCount; k++)
            {
                // Reflects each sample inside the value range: 0 becomes 0x3fffffff and 0x3fffffff
                // becomes 0.
                Storage[j] = 0x3fffffff - Storage[j];
                j++;
            }
        }
    }

    /// <summary>
    /// Rescales the values by the given factor and offset, clamped to the value range.
    /// </summary>
    /// <param name="scale">The scale factor.</param>
    /// <param name="offset">The offset to add.</param>
    public override void Move(double scale, double offset = 0d)
    {
        ScaleClamped(scale, offset, 0, 0x3fffffff);
    }

    /// <summary>
    /// Initializes the contents of this object using the provided source as the basis.
    /// </summary>
    /// <param name="targetRow">
    /// The zero-based index identifying the destination row to copy.
    /// </param>
    /// <param name="source">The source pixels.</param>
    public override void AssignRow(int targetRow, AudioChunk source)
    {
        // Offset accounts for the view's row offset and pitch, so views write into the shared
        // storage at the right place.
        var i = Offset(targetRow);

        for (var j = 0; j < ColumnCount; j++)
        {
            var value = source.GetValue(j);
            // Negative scanline values are stored as zero; the rest are scaled, rounded half up by
            // the 0.5 and clamped to the value range.
            Storage[i++] = value < 0 ? 0 : (int) MathUtil.Clamp(value*MapScale.Factor + MapScale.Bias + 0.5, 0, 0x3fffffff);
        }
    }

    /// <summary>
    /// Copies a specified row from this pixel object onto the specified destination sink scanline.
    /// </summary>
    /// <param name="sourceRow">
    /// The zero-based index identifying a single row to copy from this pixel object onto the 
    /// specified 'target' scanline.
    /// </param>
    /// <param name="target">
    /// The scanline onto which the content of the source pixel row are copied.
    /// </param>
    public override void ReplaceItem(int sourceRow, AudioChunk target)
    {
        var i = Offset(sourceRow);

        for (var j = 0; j < ColumnCount; j++)
        {
            // The added 0.5 rounds to the nearest step before the result is clamped to the 24-bit
            // output range.
            target.SetValue(j, (int) MathUtil.Clamp(Storage[i++]*MapOffset.Factor + MapOffset.Bias + 0.5, 0, 0xffffff), 0xffffff);
        }
    }

    /// <summary>
    /// Acquires a new instance of this type.
    /// </summary>
    /// <param name="rowCount">The number of rows to allocate in the pixels.</param>
    /// <param name="columnCount">The number of columns to allocate in the pixels.</param>
    /// <returns>The new instance.</returns>
    protected override SampleBuffer<int> CreateBuffer(int rowCount, int columnCount)
    {
        return Create(rowCount, columnCount);
    }

    /// <summary>
    /// Initializes a new instance of this object that wraps the storage of this instance.
    /// </summary>
    /// <param name="rowCount">The number of rows in the pixels.</param>
    /// <param name="columnCount">The number of columns in the pixels.</param>
    /// <param name="offsetRow">The initial row offset to propagate to the pixels.</param>
    /// <param name="pitch">The initial matrix pitch to propagate to the pixels.</param>
    /// <returns>The new instance.</returns>
    protected override SampleBuffer<int> CreateView(int rowCount, int columnCount, int offsetRow, int pitch)
    {
        // A view shares Storage with this raster, so writes through either one are seen by both.
        return new IntRaster(rowCount, columnCount, offsetRow, pitch, Storage){ColorMap = ColorMap};
    }

    /// <summary>
    /// Clamps the values within the specified region to the value range.
    /// </summary>
    /// <param name="columnStart">The column index at which the region begins.</param>
    /// <param name="rowStart">The row index at which the region begins.</param>
    /// <param name="columnInterval">The number of columns in the region.</param>
    /// <param name="rowInterval">The number of rows in the region.</param>
    protected override void OnRegionChanged(int columnStart, int rowStart, int columnInterval, int rowInterval)
    {
        for (var i = 0; i < rowInterval; i++)
        {
            var j = Offset(columnStart, i + rowStart);

            for (var k = 0; k < columnInterval; k++)
            {
                // Brings each sample in the region back into 0 to 0x3fffffff after an external
                // change.
                Storage[j] = MathUtil.Clamp(Storage[j], 0, 0x3fffffff);
                j++;
            }
        }
    }
}
