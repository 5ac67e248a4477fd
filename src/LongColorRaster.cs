using System.Runtime.CompilerServices;

/// <summary>Represents a 2D surface of RGBA integer values.</summary>
internal sealed class LongColorRaster : LongSampleBuffer
{
    /// <summary>
    /// Each channel holds 0 to 255 internally and maps onto 0 to 0xffffff on the scanline.
    /// </summary>
    public static readonly ColorMapping ValueRange = new ColorMapping(0, 0xff, 0, 0xffffff);
    private static readonly SingletonBase<LongColorRasterFactory> Pool = new DefaultSingleton<LongColorRasterFactory>();
    /// <summary>
    /// Default order maps the four scanline channels to indices 0 to 3 in that sequence.
    /// </summary>
    private IntVector4 channelOrder = new IntVector4(0, 1, 2, 3);

    /// <summary>
    /// Identifies the format of the pixel memory.
    /// </summary>
    public override RenderFlags2 Format
    {
        get { return RenderFlags2.Rgba; }
    }

    /// <summary>
    /// Sets the channel assignment, each component limited to the range from -1 to 255.
    /// </summary>
    public IntVector4 ChannelMap
    {
        // Each component is clamped to -1 to 255; for example (-5, 1, 300, 3) is stored as (-1, 1,
        // 255, 3).
        set { channelOrder = value.Max(-1, -1, -1, -1).Min(255, 255, 255, 255); }
    }

    /// <summary>Acquires an instance of this type.</summary>
    /// <param name="rowCount">The number of rows to allocate in the pixels.</param>
    /// <param name="columnCount">The number of columns to allocate in the pixels.</param>
    /// <returns>The acquired instance.</returns>
    [Factory]
    public static LongColorRaster Create(int rowCount, int columnCount)
    {
        return (LongColorRaster) Pool.GetInstance().Rent(rowCount, columnCount, 0);
    }

    /// <summary>Releases the current intance back to the localized pool.</summary>
    public override void MarkDirty()
    {
        base.MarkDirty();
        // The raster is returned to the pool after the base call, so it must not be used
        // afterwards.
        Pool.GetInstance().Return(this);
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
        var j = 0;

        for (var k = 0; k < ColumnCount; k++)
        {
            // An empty pixel stores zero, but j still advances by four so the following pixels
            // stay aligned with their channel values.
            if (source.IsEmpty(k))
            {
                j += 4;
                Storage[i++] = 0;
            }
            else
            {
                var channel0 = ScaleIn(source.Values[j++]);
                var channel1 = ScaleIn(source.Values[j++]);
                var channel2 = ScaleIn(source.Values[j++]);
                // The fourth channel is inverted before scaling, so a full-scale input of 0xffffff
                // is stored as 0.
                var channel3 = ScaleIn(0xffffff - source.Values[j++]);
                // The four scaled channels are packed into one long in the order given by
                // channelOrder.
                Storage[i++] = MaterialMath.SortWeights(channelOrder.X, channelOrder.Y, channelOrder.Z, channelOrder.W, channel0, channel1, channel2, channel3);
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
        var j = 0;

        for (var k = 0; k < ColumnCount; k++)
        {
            var packed = Storage[i++];
            target.Values[j++] = ScaleOut(MaterialMath.FindChannelIndex(packed, channelOrder.X));
            target.Values[j++] = ScaleOut(MaterialMath.FindChannelIndex(packed, channelOrder.Y));
            target.Values[j++] = ScaleOut(MaterialMath.FindChannelIndex(packed, channelOrder.Z));
            // The fourth channel is inverted back, matching the inversion made in AssignRow.
            target.Values[j++] = 0xffffff - ScaleOut(MaterialMath.FindChannelIndex(packed, channelOrder.W));
        }
    }

    /// <summary>
    /// Acquires a new instance of this type.
    /// </summary>
    /// <param name="rowCount">The number of rows to allocate in the pixels.</param>
    /// <param name="columnCount">The number of columns to allocate in the pixels.</param>
    /// <returns>The new instance.</returns>
    protected override SampleBuffer<long> CreateBuffer(int rowCount, int columnCount)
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
    protected override SampleBuffer<long> CreateView(int rowCount, int columnCount, int offsetRow, int pitch)
    {
        return new LongColorRaster(rowCount, columnCount, offsetRow, pitch, Storage){ColorMap = ColorMap};
    }

    /// <summary>
    /// Initializes a new instance of this object using the specified source as the basis.
    /// </summary>
    /// <param name="rowCount">The number of rows to allocate in the pixels.</param>
    /// <param name="columnCount">The number of columns to allocate in the pixels.</param>
    /// <param name="offsetRow">The initial row offset to propagate to the pixels.</param>
    /// <param name="pitch">The initial matrix pitch to propagate to the pixels.</param>
    /// <param name="pixels">The wrapped pixel array.</param>
    internal LongColorRaster(int rowCount, int columnCount, int offsetRow, int pitch, long[] pixels)
        : base(rowCount, columnCount, offsetRow, pitch, 1, pixels)
    {
        // The identity map is set here; pool reclaim and CreateView replace it with ValueRange or
        // the parent's map.
        this.ColorMap = ColorMapping.Identity;
    }

    /// <summary>
    /// Determines whether two ranges of samples hold equal values.
    /// </summary>
    /// <param name="pixelsX">Points to the first sequence of samples.</param>
    /// <param name="pixelsXIndex">The start index in the first sequence.</param>
    /// <param name="pixelsY">Points to the second sequence of samples.</param>
    /// <param name="pixelsYIndex">The start index in the second sequence.</param>
    /// <param name="pixelCount">The number of samples to compare.</param>
    /// <returns>true if all compared samples are equal, otherwise false.</returns>
    protected override bool RangeEquals(long[] pixelsX, int pixelsXIndex, long[] pixelsY, int pixelsYIndex, int pixelCount)
    {
        // Stops at the first mismatch; a pixelCount of zero or less returns true.
        while (pixelCount-- > 0)
        {
            var pixelX = pixelsX[pixelsXIndex];
            var pixelY = pixelsY[pixelsYIndex];

            if (pixelX != pixelY)
            {
                return false;
            }

            pixelsXIndex++;
            pixelsYIndex++;
        }

        return true;
    }

    /// <summary>
    /// Mixes four samples by the given weight, using the rounding mix when requested.
    /// </summary>
    /// <returns>The mixed sample.</returns>
    protected override long InterpolateSample(long top, long under, long pixel, long coefficients, int channels, bool wasPremultThenUnpremult)
    {
        // The rounding mix is used only when the sample went through premultiply and
        // unpremultiply.
        if (!wasPremultThenUnpremult)
        {
            return MaterialMath.MixFour(top, under, pixel, coefficients, channels);
        }

        return MaterialMath.MixFourRounded(top, under, pixel, coefficients, channels);
    }

    /// <summary>
    /// Mixes four rows of four source samples each and combines the results.
    /// </summary>
    /// <param name="sourceOffset">The base offset for the source pixels.</param>
    /// <param name="coefficient">The blend intensity.</param>
    /// <param name="targetPixel">The weight applied to the combined rows.</param>
    /// <param name="wasPremultThenUnpremult">Whether to use the rounding mix.</param>
    /// <returns>The pixel resulting from the operation.</returns>
    protected internal override long FilterSample(int sourceOffset, int coefficient, int targetPixel, bool wasPremultThenUnpremult)
    {
        // Four rows are each mixed horizontally, then the four row results are mixed vertically,
        // with the same rounding mode in both passes.
        if (wasPremultThenUnpremult)
        {
            // Each step moves sourceOffset down one row by StrideBytes, so four rows below the
            // offset must be in range.
            var a0 = MaterialMath.MixFourRounded(Storage[sourceOffset+0], Storage[sourceOffset+1], Storage[sourceOffset+2], Storage[sourceOffset+3], coefficient); sourceOffset += StrideBytes;
            var a1 = MaterialMath.MixFourRounded(Storage[sourceOffset+0], Storage[sourceOffset+1], Storage[sourceOffset+2], Storage[sourceOffset+3], coefficient); sourceOffset += StrideBytes;
            var a2 = MaterialMath.MixFourRounded(Storage[sourceOffset+0], Storage[sourceOffset+1], Storage[sourceOffset+2], Storage[sourceOffset+3], coefficient); sourceOffset += StrideBytes;
            var a3 = MaterialMath.MixFourRounded(Storage[sourceOffset+0], Storage[sourceOffset+1], Storage[sourceOffset+2], Storage[sourceOffset+3], coefficient);
            return MaterialMath.MixFourRounded(a0, a1, a2, a3, targetPixel);
        }
        else
        {
            var a0 = MaterialMath.MixFour(Storage[sourceOffset+0], Storage[sourceOffset+1], Storage[sourceOffset+2], Storage[sourceOffset+3], coefficient); sourceOffset += StrideBytes;
            var a1 = MaterialMath.MixFour(Storage[sourceOffset+0], Storage[sourceOffset+1], Storage[sourceOffset+2], Storage[sourceOffset+3], coefficient); sourceOffset += StrideBytes;
            var a2 = MaterialMath.MixFour(Storage[sourceOffset+0], Storage[sourceOffset+1], Storage[sourceOffset+2], Storage[sourceOffset+3], coefficient); sourceOffset += StrideBytes;
            var a3 = MaterialMath.MixFour(Storage[sourceOffset+0], Storage[sourceOffset+1], Storage[sourceOffset+2], Storage[sourceOffset+3], coefficient);
            return MaterialMath.MixFour(a0, a1, a2, a3, targetPixel);
        }
    }

    [HotPath]
    private int ScaleOut(int value)
    {
        return (int) MathUtil.Clamp(value*MapOffset.Factor + MapOffset.Bias + 0.5, 0, 0xffffff);
    }

    [HotPath]
    private int ScaleIn(int value)
    {
        // Input is clamped to 0 to 0xff so each channel fits its packed slot.
        return (int) MathUtil.Clamp(value * MapScale.Factor + MapScale.Bias + 0.5, 0, 0xff);
    }
}
