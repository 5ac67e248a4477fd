using System.Runtime.CompilerServices;

/// <summary>Represents a 2D surface of floating point values.</summary>
internal sealed class FloatRaster : FloatSampleBuffer
{
    /// <summary>
    /// The source range runs from 1 down to -1, so it is reversed relative to the 0 to 0xffffff
    /// output.
    /// </summary>
    public static readonly ColorMapping ValueRange = new ColorMapping(1, -1, 0, 0xffffff);

    /// <summary>
    /// Initializes a new instance of this class with the specified number of rows and columns
    /// and one scalar per pixel.
    /// </summary>
    /// <param name="rowCount">The number of rows to allocate in the pixels.</param>
    /// <param name="columnCount">The number of columns to allocate in the pixels.</param>
    public FloatRaster(int rowCount, int columnCount)
        : base(rowCount, columnCount, 1)
    {
        this.ColorMap = FloatRaster.ValueRange;
    }

    /// <summary>
    /// Identifies the format of the pixel memory.
    /// </summary>
    public override RenderFlags2 Format
    {
        get { return RenderFlags2.Scalar; }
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
        var i = Offset(targetRow);

        for (var j = 0; j < ColumnCount; j++)
        {
            // No clamp is applied here, so floats may fall outside the mapped range when the scale
            // allows it.
            Storage[i++] = ToFloat(source.GetValue(j));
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
            target.SetValue(j, ToInt(Storage[i++]), 0xffffff);
        }
    }

    [HotPath]
    public float ToFloat(int value)
    {
        // No rounding or clamping: the mapped value is kept as a float.
        return (float) (value*MapScale.Factor + MapScale.Bias);
    }

    [HotPath]
    public int ToInt(float value)
    {
        // The 0.5 rounds to nearest before the clamp to the 24-bit scanline range.
        return (int) MathUtil.Clamp(value*MapOffset.Factor + MapOffset.Bias + 0.5, 0, 0xffffff);
    }

    /// <summary>
    /// Initializes a new instance of this type.
    /// </summary>
    /// <param name="rowCount">The number of rows to allocate in the pixels.</param>
    /// <param name="columnCount">The number of columns to allocate in the pixels.</param>
    /// <returns>The new instance.</returns>
    protected override SampleBuffer<float> CreateBuffer(int rowCount, int columnCount)
    {
        return new FloatRaster(rowCount, columnCount);
    }

    /// <summary>
    /// Initializes a new instance of this object that wraps the storage of this instance.
    /// </summary>
    /// <param name="rowCount">The number of rows in the pixels.</param>
    /// <param name="columnCount">The number of columns in the pixels.</param>
    /// <param name="offsetRow">The initial row offset to propagate to the pixels.</param>
    /// <param name="pitch">The initial matrix pitch to propagate to the pixels.</param>
    /// <returns>The new instance.</returns>
    protected override SampleBuffer<float> CreateView(int rowCount, int columnCount, int offsetRow, int pitch)
    {
        // The view keeps this raster's colour map and shares its storage array.
        return new FloatRaster(rowCount, columnCount, offsetRow, pitch, Storage){ColorMap = ColorMap};
    }

    private FloatRaster(int rowCount, int columnCount, int offsetRow, int pitch, float[] pixels)
        : base(rowCount, columnCount, offsetRow, pitch, 1, pixels)
    {
        // The default range is set here, but CreateView overrides it right after with the parent's
        // map.
        this.ColorMap = FloatRaster.ValueRange;
    }
}
