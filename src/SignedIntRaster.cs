using System;
using System.Runtime.CompilerServices;

/// <summary>Represents a 2D surface of integer values.</summary>
internal sealed class SignedIntRaster : IntSampleBuffer
{
    /// <summary>
    /// Symmetric signed range from -0x3fffffff to 0x3fffffff; both ranges map onto 0 to 0xffffff on
    /// output.
    /// </summary>
    public static readonly ColorMapping ClampSigned = new ColorMapping(-0x3fffffff, 0x3fffffff, 0, 0xffffff);
    public static readonly ColorMapping ClampUnsigned = new ColorMapping(0, 0x3fffffff, 0, 0xffffff);
    private static readonly SingletonBase<SignedIntRasterFactory> Pool = new DefaultSingleton<SignedIntRasterFactory>();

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
    public static SignedIntRaster Create(int rowCount, int columnCount)
    {
        return (SignedIntRaster) Pool.GetInstance().Rent(rowCount, columnCount, 0);
    }

    /// <summary>Acquires an instance of this type.</summary>
    /// <remarks>
    /// This factory method is intended for use in acquiring an instance of this object based on 
    /// pixel data provided by another pixel source. The rows are filled via calls to
    /// <c>AssignRow</c>.
    /// </remarks>
    /// <param name="source">Another pixel source.</param>
    /// <returns>The acquired instance.</returns>
    [Factory]
    public static SignedIntRaster CreateFrom([Borrowed] IMutableMeasurement source)
    {
        // Dimensions come from the source: Count gives the rows and Precision the columns.
        var raster = Create(source.Count, source.Precision);
        raster.ReadAll(source);
        return raster;
    }

    /// <summary>Releases the current intance back to the localized pool.</summary>
    public override void MarkDirty()
    {
        base.MarkDirty();
        // Once returned to the pool the instance may be rented again, so callers must drop their
        // reference.
        Pool.GetInstance().Return(this);
    }

    /// <summary>
    /// Rescales the values by the given factor and offset, clamped to the signed value range.
    /// </summary>
    /// <param name="scale">The scale factor.</param>
    /// <param name="offset">The offset to add.</param>
    public override void Move(double scale, double offset = 0d)
    {
        ScaleClamped(scale, offset, -0x3fffffff, 0x3fffffff);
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
            int value;

            // Negative scanline input is stored as zero rather than mapped.
            if ((value = source.GetValue(j)) < 0)
            {
                Storage[i++] = 0;
            }
            else
            {
                double scaled;

                // Rounds away from zero, so -2.5 gives -3 and 2.5 gives 3, keeping the rounding
                // symmetric for signed results.
                if ((scaled = value*MapScale.Factor + MapScale.Bias) < 0)
                {
                    scaled -= 0.5;
                }
                else
                {
                    scaled += 0.5;
                }

                // The clamp keeps results inside the signed range, so the cast to int cannot
                // overflow.
                Storage[i++] = (int) MathUtil.Clamp(scaled, -0x3fffffff, 0x3fffffff);
            }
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
        return new SignedIntRaster(rowCount, columnCount, offsetRow, pitch, Storage){ColorMap = ColorMap};
    }

    /// <summary>
    /// Initializes a new instance of this object using the specified source as the basis.
    /// </summary>
    /// <param name="rowCount">The number of rows to allocate in the pixels.</param>
    /// <param name="columnCount">The number of columns to allocate in the pixels.</param>
    /// <param name="offsetRow">The initial row offset to propagate to the pixels.</param>
    /// <param name="pitch">The initial matrix pitch to propagate to the pixels.</param>
    /// <param name="pixels">The wrapped pixel array.</param>
    internal SignedIntRaster(int rowCount, int columnCount, int offsetRow, int pitch, int[] pixels)
        : base(rowCount, columnCount, offsetRow, pitch, 1, pixels)
    {
        // The signed range is the default, whether the raster was allocated by the pool or built
        // as a view.
        this.ColorMap = ClampSigned;
    }
}
