/*
 * Describes images as values that can build row readers, and implements those readers for raw
 * binary pixel data, horizontal and vertical resampling or shrinking, and brightness sharpening.
 * Each value's CreateReader normalizes its inputs and wraps them in a ChannelNode stream. ReadRows
 * pulls source rows through IndexOf, fills the output chunk and hands it to EmitRow. DiscardRows
 * advances the same state without producing pixels, so rows have to be requested in order. Filters
 * keep their input streams, dispose them in ReleaseResources, and treat a negative sample as an
 * invalid pixel, writing it through Clear.
 */
using System;
using Microsoft.Build.Framework;

/// <summary>
/// A <see cref="RawImageSource"/> class specifying an image source for reading
/// raw file formats.
/// </summary>
sealed class RawImageSource:DataImageValue
{
	/// <summary>
	/// Geometry and layout values kept from the constructor. CreateReader passes them to every new
	/// reader, and CreateConfig records them under the same names.
	/// </summary>
	private readonly int height;
	private readonly RawLayout layout;
	private readonly long offset;
	private readonly int stride;
	private readonly int width;
	/// <summary>
	/// Each call opens a fresh stream and skips offset bytes so reading starts at the first pixel.
	/// The returned reader disposes that stream in its ReleaseResources.
	/// </summary>
	protected override IMutableMeasurement CreateReader(Axes axes)
	{
		BinaryStream value = sourceData.OpenStream();
		value.Skip(offset);
		return new RawImageReader(axes, value, width, height, layout, stride);
	}
	/// <summary>
	/// RawOp config with the data, offset, width, height, stride, and the layout converted through
	/// RawLayout.Layouts.
	/// </summary>
	protected override ConfigValue CreateConfig() => ImageOperations.Factory.GetShared().RawOp.MakeValue().NewInstance().SetConfigured("data", sourceData).SetLong("offset", offset).SetLong("width", width).SetLong("height", height).SetChild("layout", RawLayout.Layouts.ToValue(layout)).SetLong("stride", stride);
	internal RawImageSource(IFlagged source, int width, int height, RawLayout layout, long offset, int stride): base(source) {
		this.offset = offset;
		this.width = width;
		this.height = height;
		this.stride = stride;
		this.layout = layout;
	}
}

/// <summary>
/// A <see cref="RawImageReader"/> class specifying a row reader for raw file
/// formats.
/// </summary>
sealed class RawImageReader:ChannelNode
{
	/// <summary>
	/// Positions of each channel among a pixel's samples, copied from the layout. A negative index
	/// means the channel is absent; ReadRows then writes 0 for a colour or 16777215 for alpha.
	/// </summary>
	private readonly int alphaIndex;
	private readonly int greenIndex;
	private readonly int bytesPerSample;
	private readonly int blueIndex;
	/// <summary>
	/// Scratch space for one pixel's samples, layout.Samples long. It stays null when the
	/// constructor returns early and is dropped on release.
	/// </summary>
	private int[] samples;
	private readonly int redIndex;
	/// <summary>
	/// Bytes that follow each row's pixel data: the stride minus width·samples·bytesPerSample, or 0
	/// when stride is 0. For example, width 10, 3 samples of 2 bytes and stride 64 give 4.
	/// </summary>
	private readonly int rowPadding;
	/// <summary>
	/// Read strictly forward by ReadRows and DiscardRows, so its position always marks the next
	/// unread byte of the current row.
	/// </summary>
	[Borrowed]
	private BinaryStream stream;
	/// <summary>
	/// Because both fields are set to null after use, a second call finds nothing left to dispose.
	/// </summary>
	protected override void ReleaseResources() {
		stream?.Dispose();
		stream = null;
		samples = null;
		base.ReleaseResources();
	}
	/// <summary>
	/// Reads one row. It takes layout.Samples samples per pixel and maps them to red, green, blue and
	/// alpha by the layout's indices.
	/// </summary>
	protected override void ReadRows(int row, AudioChunk output) {
		// Padding lies after each row's data. It is skipped just before rows after the first,
		// because the stream starts directly at row 0's pixels.
		if (rowPadding > 0 && row > 0) {
			stream.Skip(rowPadding);
		}
		// Samples per pixel, taken from the scratch array sized to layout.Samples.
		int count = samples.Length;
		for (int column = 0; column < PixelWidth; ++column)
		{
			bool invalid = false;
			for (int index = 0; index < count; ++index) {
				// Alpha is read with ReadAlphaSample and colour samples with ReadColorSample. One negative sample marks
				// the whole pixel as invalid.
				if ((samples[index] = index == alphaIndex ? ReadAlphaSample(stream) : ReadColorSample(stream)) < 0) invalid = true;
			}
			if (invalid) {
				// Invalid pixels are written through Clear, not as a colour.
				output.Clear(column);
			}
			else output.SetPixel(column, (redIndex >= 0 ? samples[redIndex] : 0), (greenIndex >= 0 ? samples[greenIndex] : 0), (blueIndex >= 0 ? samples[blueIndex] : 0), (alphaIndex >= 0 ? samples[alphaIndex] : 16777215));
		}
	}
	/// <summary>
	/// One full row is PixelWidth·samples·bytesPerSample + rowPadding bytes. From rank 0 one
	/// padding is subtracted, since ReadRows skips padding itself before each later row. Example:
	/// 60 data bytes plus 4 padding, skipping 2 rows from rank 0 moves 2·64−4 = 124 bytes, ending
	/// just before row 1's padding.
	/// </summary>
	protected override void DiscardRows(int rows)
	{
		stream.Skip((long)rows * (PixelWidth * samples.Length * bytesPerSample + rowPadding) - (Rank == 0 && rows > 0 ? rowPadding : 0));
	}

	/// <summary>
	/// Endianness is set on the stream before any sample is read. SetSize uses the layout's traits.
	/// </summary>
	internal RawImageReader(Axes axes, [Borrowed] BinaryStream stream, int width, int height, RawLayout layout, int stride):base(axes)
	{
		this.stream = stream;
		stream.Endianness = layout.Order;
		SetSize(width, height, layout.Traits);
		// The chosen SetSampleMode argument depends on the layout: 0 for the IsFloat case, ±1 for 8-bit and ±2
		// for 16-bit samples. The sign follows layout.IsUnsigned.
		if (layout.IsFloat) {
			SetSampleMode(0);
		}
		else if (layout.Bits == 8) {
			SetSampleMode(layout.IsUnsigned ? 1 : -1);
		}
		else if (layout.Bits == 16) {
			SetSampleMode(layout.IsUnsigned ? 2 : -2);
		}
		else {
			// Any other bit depth is reported through TinmanException.ReportUnknownItem with the
			// depth value.
			TinmanException.ReportUnknownItem("Image_Raw_Reader.Image_Raw_Reader", "BitDepth", layout.Bits);
		}
		// When no buffer is needed the constructor stops here, leaving samples null and the
		// indices, bytesPerSample and rowPadding at 0.
		if (!NeedsBuffer) {
			return;
		}
		alphaIndex = layout.Alpha;
		greenIndex = layout.Green;
		blueIndex = layout.Blue;
		redIndex = layout.Red;
		samples = new int[layout.Samples];
		// Bits divided by 8: 8 gives 1, 16 gives 2. A float layout uses its own Bits value, so 32
		// gives 4.
		bytesPerSample = layout.Bits >> 3;
		rowPadding = stride == 0 ? 0 : stride - width * layout.Samples * bytesPerSample;
	}
}

/// <summary>
/// A <see cref="ImageResizeSource"/> class specifying an image source for
/// resizing an image to a specific size, keeping the aspect ratio when one
/// dimension is zero.
/// </summary>
sealed class ImageResizeSource:FilteredImageValue
{
	/// <summary>
	/// Requested size; a zero in one dimension is derived in CreateReader from the source aspect
	/// ratio.
	/// </summary>
	private readonly int targetHeight;
	private readonly Alignment2 alignment;
	private readonly int targetWidth;
	/// <summary>
	/// Mixes the base hash with a per-class constant and leaves out the target fields. Values that
	/// differ only in size share a hash, and IsSameImage tells them apart.
	/// </summary>
	public override int GetHashCode() => HashCodeCombiner.MixInt(base.GetHashCode(), 1542203862);
	/// <summary>
	/// Equal only to another ImageResizeSource with the same width, height and alignment whose base
	/// comparison also succeeds.
	/// </summary>
	protected override bool IsSameImage(DescribedImageValue other) {
		if ((!(other is ImageResizeSource source))) {
			return false;
		}
		return targetHeight == source.targetHeight && alignment == source.alignment && targetWidth == source.targetWidth && base.IsSameImage(other);
	}
	/// <summary>
	/// Count is the source width and Precision its height. Example: a 400×300 source with width 0
	/// and height 150 gives round(400·150/300) = 200. If both targets are 0, each derived value
	/// multiplies by 0 and the result is 0×0.
	/// </summary>
	protected override IMutableMeasurement CreateReader(Axes axes)
	{
		IMutableMeasurement value = sourceImage.Normalize(axes);
		int width = targetWidth;
		if (width == 0) {
			width = (int)MathUtil.Round((double)value.Count * targetHeight / value.Precision, 0);
		}
		int height = targetHeight;
		if (height == 0) {
			height = (int)MathUtil.Round((double)value.Precision * targetWidth / value.Count, 0);
		}
		// The derived size and the alignment go to the normalized reader's own CreateGrid, which
		// builds the resizing stream.
		return ((ISelfFactory<IMutableMeasurement>)value).CreateGrid(width, height, alignment);
	}
	/// <summary>
	/// Records the targets as given, zeros included, not the derived size.
	/// </summary>
	protected override ConfigValue CreateConfig() => ImageOperations.Factory.GetShared().ScaleOp.MakeValue().NewInstance().SetConfigured("image", sourceImage).SetLong("width", targetWidth).SetLong("height", targetHeight).SetChild("mode", ErrorFactory.ScaleModeType.ToValue(alignment));
	internal ImageResizeSource(IUnitValue image, int width, int height, Alignment2 alignment): base(image)
	{
		targetWidth = width;
		targetHeight = height;
		this.alignment = alignment;
	}
}

/// <summary>
/// Abstract base of image streams that filter a single source stream.
/// </summary>
abstract class ImageFilterBase:ChannelNode
{
	/// <summary>
	/// Source stream that all reading goes through. ReleaseResources disposes it, so the filter
	/// takes over its disposal.
	/// </summary>
	[Borrowed]
	protected IMutableMeasurement input;
	/// <summary>
	/// Swaps the input for its blank and returns this same object, so the blank is the existing
	/// filter reading a blank input.
	/// </summary>
	public override IMutableMeasurement CreateBlank() {
		input = input.CreateBlank();
		return this;
	}
	protected override void ReleaseResources() {
		input?.Dispose();
		input = null;
		base.ReleaseResources();
	}
	/// <summary>
	/// Geometry, colour and metadata start out as the source's. Subclasses then set their own size.
	/// </summary>
	internal ImageFilterBase(Axes axes, [Borrowed] IMutableMeasurement source):base(axes)
	{
		input = source;
		InheritGeometry(source, null);
		InheritColor(source, null);
		InheritMetadata(source, null);
	}
}

/// <summary>
/// A <see cref="ErrorDiffusionFilter"/> class specifying an image stream that
/// resamples each row of the source to a given width using the configured
/// interpolation.
/// </summary>
sealed class ErrorDiffusionFilter:ImageFilterBase
{
	/// <summary>
	/// Alignment picks the interpolation: 1 cubic, 2 linear, 3 nearest, anything else spline.
	/// buffer holds one full source row.
	/// </summary>
	private readonly Alignment2 alignment;
	private AudioChunk buffer;
	protected override void ReleaseResources() {
		buffer = null; base.ReleaseResources();
	}
	/// <summary>
	/// Each output row consumes exactly one source row. A sliding window of four samples at
	/// positions position−1 to position+2 supplies the interpolation, and output lies between
	/// samples 1 and 2.
	/// </summary>
	protected override void ReadRows(int row, AudioChunk output) {
		input.IndexOf(buffer);
		int limit = buffer.Width - 1;
		// With edges lined up the first output column sits on source sample 0. Otherwise the
		// window starts one sample earlier, because centre alignment places the first column
		// before sample 0. Clamping repeats the edge sample for positions outside the row.
		int position = Coverage == (Visibility)1 ? 0 : -1;
		int red0 = buffer.GetRed(MathUtil.Clamp(position - 1, 0, limit));
		int green0 = buffer.GetGreen(MathUtil.Clamp(position - 1, 0, limit));
		int blue0 = buffer.GetBlue(MathUtil.Clamp(position - 1, 0, limit));
		int alpha0 = buffer.GetAlpha(MathUtil.Clamp(position - 1, 0, limit));
		int red1 = buffer.GetRed(MathUtil.Clamp(position, 0, limit));
		int green1 = buffer.GetGreen(MathUtil.Clamp(position, 0, limit));
		int blue1 = buffer.GetBlue(MathUtil.Clamp(position, 0, limit));
		int alpha1 = buffer.GetAlpha(MathUtil.Clamp(position, 0, limit));
		int red2 = buffer.GetRed(MathUtil.Clamp(position + 1, 0, limit));
		int green2 = buffer.GetGreen(MathUtil.Clamp(position + 1, 0, limit));
		int blue2 = buffer.GetBlue(MathUtil.Clamp(position + 1, 0, limit));
		int alpha2 = buffer.GetAlpha(MathUtil.Clamp(position + 1, 0, limit));
		int red3 = buffer.GetRed(MathUtil.Clamp(position + 2, 0, limit));
		int green3 = buffer.GetGreen(MathUtil.Clamp(position + 2, 0, limit));
		int blue3 = buffer.GetBlue(MathUtil.Clamp(position + 2, 0, limit));
		int alpha3 = buffer.GetAlpha(MathUtil.Clamp(position + 2, 0, limit));
		int count = input.Count;
		// A fixed-point stepper: phase/period is the offset from sample 1 towards sample 2, and
		// step is added per output column.
		int period;
		int phase;
		int step;
		if (Coverage == (Visibility)1)
		{
			// With edges lined up, output column c maps to c·(count−1)/(PixelWidth−1). For example, 5
			// source and 3 output samples give step 4 and period 2.
			period = PixelWidth - 1;
			phase = 0;
			step = count - 1;
		}
		else
		{
			// Centre alignment in units of 1/(2·PixelWidth) of a source sample. Example: 2 source
			// and 4 output samples give period 8, step 4 and phase 6. Column 0 lands at −1+6/8 =
			// −0.25; the phase then wraps to 2 at position 0, so column 1 lands at 0.25.
			period = PixelWidth << 1;
			phase = count + PixelWidth;
			step = count << 1;
		}
		for (int column = 0; column < PixelWidth; ++column) {
			// The offset scaled by 65536. The long shift keeps phase·65536 from overflowing an
			// int.
			int fraction = (int)(((long)phase << 16) / period);
			// Only red is tested. A negative red anywhere in the window clears the pixel.
			if (red0 < 0 || red1 < 0 || red2 < 0 || red3 < 0) {
				output.Clear(column);
			}
			else {
				int red;
				int green;
				int blue;
				int alpha;
				switch (alignment) {
					case (Alignment2)1:
						// Results are clamped to 0..16777215, the range used across this file, as
						// with the opaque alpha default in RawImageReader.
						red = MathUtil.Clamp(InterpolationFilters.CubicInterpolate(red0, red1, red2, red3, fraction), 0, 16777215);
						green = MathUtil.Clamp(InterpolationFilters.CubicInterpolate(green0, green1, green2, green3, fraction), 0, 16777215);
						blue = MathUtil.Clamp(InterpolationFilters.CubicInterpolate(blue0, blue1, blue2, blue3, fraction), 0, 16777215);
						alpha = MathUtil.Clamp(InterpolationFilters.CubicInterpolate(alpha0, alpha1, alpha2, alpha3, fraction), 0, 16777215);
						break;
					case (Alignment2)2:
						red = MathUtil.Clamp(InterpolationFilters.Lerp(red1, red2, fraction), 0, 16777215);
						green = MathUtil.Clamp(InterpolationFilters.Lerp(green1, green2, fraction), 0, 16777215);
						blue = MathUtil.Clamp(InterpolationFilters.Lerp(blue1, blue2, fraction), 0, 16777215);
						alpha = MathUtil.Clamp(InterpolationFilters.Lerp(alpha1, alpha2, fraction), 0, 16777215);
						break;
					case (Alignment2)3:
						red = MathUtil.Clamp(InterpolationFilters.SelectNearest(red1, red2, fraction), 0, 16777215);
						green = MathUtil.Clamp(InterpolationFilters.SelectNearest(green1, green2, fraction), 0, 16777215);
						blue = MathUtil.Clamp(InterpolationFilters.SelectNearest(blue1, blue2, fraction), 0, 16777215);
						alpha = MathUtil.Clamp(InterpolationFilters.SelectNearest(alpha1, alpha2, fraction), 0, 16777215);
						break;
					default:
						red = MathUtil.Clamp(InterpolationFilters.SplineInterpolate(red0, red1, red2, red3, fraction), 0, 16777215);
						green = MathUtil.Clamp(InterpolationFilters.SplineInterpolate(green0, green1, green2, green3, fraction), 0, 16777215);
						blue = MathUtil.Clamp(InterpolationFilters.SplineInterpolate(blue0, blue1, blue2, blue3, fraction), 0, 16777215);
						alpha = MathUtil.Clamp(InterpolationFilters.SplineInterpolate(alpha0, alpha1, alpha2, alpha3, fraction), 0, 16777215);
						break;
				}
				output.SetPixel(column, red, green, blue, alpha);
			}
			// The window shifts by at most one sample per output column. Samples 0 to 2 take over
			// from their neighbours, and sample 3 is read again only when position+2 is still
			// inside the row. Otherwise the last sample stays and repeats the right edge.
			phase += step;
			if (phase >= period) {
				phase -= period;
				red0 = red1;
				red1 = red2;
				red2 = red3;
				green0 = green1;
				green1 = green2;
				green2 = green3;
				blue0 = blue1;
				blue1 = blue2;
				blue2 = blue3;
				alpha0 = alpha1;
				alpha1 = alpha2;
				alpha2 = alpha3;
				// limit is reused here as the index of the new sample 3; the earlier clamping no
				// longer needs it.
				limit = ++position + 2;
				if (limit < buffer.Width)
				{
					red3 = buffer.GetRed(limit);
					green3 = buffer.GetGreen(limit);
					blue3 = buffer.GetBlue(limit);
					alpha3 = buffer.GetAlpha(limit);
				}
			}
		}
		EmitRow(output);
	}
	/// <summary>
	/// Row count is unchanged, so skipping output rows skips the same number of source rows on the
	/// input.
	/// </summary>
	protected override void DiscardRows(int rows) => input.Resize(rows);
	/// <summary>
	/// Output width is the requested one and height stays source.Precision, with RenderFlags2.Wide
	/// added. buffer exists only when NeedsBuffer is set.
	/// </summary>
	internal ErrorDiffusionFilter(Axes axes, [Borrowed] IMutableMeasurement source, int width, Alignment2 alignment): base(axes, source)
	{
		this.alignment = alignment;
		InheritGeometry(source, null);
		InheritColor(source, null);
		InheritMetadata(source, null);
		SetColorMapping(source.Mode);
		SetSize(width, source.Precision, source.Render | RenderFlags2.Wide);
		if (!NeedsBuffer)
			return;
		buffer = AudioChunk.Create(source);
	}
}

/// <summary>
/// A <see cref="BoxBlurFilter"/> class specifying an image stream that
/// shrinks each row of the source to a given width by averaging the covered
/// samples.
/// </summary>
sealed class BoxBlurFilter:ImageFilterBase
{
	private AudioChunk buffer;
	protected override void ReleaseResources() {
		buffer = null;
		base.ReleaseResources();
	}
	/// <summary>
	/// Shrinks a row by area averaging. In units of 1/PixelWidth of a source sample, each output column
	/// covers count units.
	/// </summary>
	protected override void ReadRows(int row, AudioChunk output) {
		// Example: 5 source samples into 2 columns. Column 0 covers 5 units and takes samples 0
		// and 1 at weight 2 and sample 2 at weight 1, leaving remaining −1. Sample 2's other unit
		// carries into column 1, which adds samples 3 and 4 at weight 2, each sum divided by 5.
		int count = input.Count;
		input.IndexOf(buffer);
		// Sums are long because a sample up to 16777215 is multiplied by weights up to PixelWidth
		// and added count/PixelWidth times or more.
		long sumRed = 0L;
		long sumGreen = 0L;
		long sumBlue = 0L;
		long sumAlpha = 0L;
		int red = 0;
		int green = 0;
		int blue = 0;
		int alpha = 0;
		int remaining = count;
		int index = 0;
		bool invalid = false;
		for (int column = 0; column < PixelWidth; ++column) {
			while (remaining > 0) {
				red = buffer.GetRed(index);
				green = buffer.GetGreen(index);
				blue = buffer.GetBlue(index);
				alpha = buffer.GetAlpha(index);
				++index;
				if (red < 0 || green < 0 || blue < 0 || alpha < 0) {
					invalid = true;
				}
				else
				{
					// A sample contributes its overlap with the current column: PixelWidth units if fully
					// inside, or whatever is left of the column.
					sumRed += (long)red * (remaining > PixelWidth ? PixelWidth : remaining);
					sumGreen += (long)green * (remaining > PixelWidth ? PixelWidth : remaining);
					sumBlue += (long)blue * (remaining > PixelWidth ? PixelWidth : remaining);
					sumAlpha += (long)alpha * (remaining > PixelWidth ? PixelWidth : remaining);
				}
				remaining -= PixelWidth;
			}
			// An invalid sample in the column clears it and drops the carried part of the
			// straddling sample. The flag is reset below, so only the next column's own samples
			// decide its validity.
			if (invalid) {
				output.Clear(column);
				sumRed = 0L;
				sumGreen = 0L;
				sumBlue = 0L;
				sumAlpha = 0L;
			}
			else {
				output.SetPixel(column, (int)(sumRed / count), (int)(sumGreen / count), (int)(sumBlue / count), (int)(sumAlpha / count));
				// The last sample read straddles the boundary, and its −remaining units belong to
				// the next column, so they start that column's sums.
				sumRed = (long)red * (-remaining);
				sumGreen = (long)green * (-remaining);
				sumBlue = (long)blue * (-remaining);
				sumAlpha = (long)alpha * (-remaining);
			}
			invalid = false;
			// Each column covers count more units. What is left after the carry decides how many
			// whole samples the next column reads.
			remaining += count;
		}
		EmitRow(output);
	}
	protected override void DiscardRows(int rows) => input.Resize(rows);
	/// <summary>
	/// Output width is the requested one and height the source's. buffer exists only when
	/// NeedsBuffer is set.
	/// </summary>
	internal BoxBlurFilter(Axes axes, [Borrowed] IMutableMeasurement source, int width): base(axes, source)
	{
		InheritGeometry(input, null);
		InheritColor(input, null);
		InheritMetadata(input, null);
		SetColorMapping(input.Mode);
		SetSize(width, source.Precision, source.Render | RenderFlags2.Wide);
		if (!NeedsBuffer)
			return;
		buffer = AudioChunk.Create(source);
	}
}

/// <summary>
/// A <see cref="CubicResampleFilter"/> class specifying an image stream that
/// resamples the source vertically to a given height, keeping four source
/// rows for the configured interpolation.
/// </summary>
sealed class CubicResampleFilter:ImageFilterBase
{
	/// <summary>
	/// phase, step and period form the same stepper as the horizontal resampler but run once per
	/// output row. ringStart is the slot of the oldest of the four buffered rows.
	/// </summary>
	private int phase;
	private readonly int step;
	private readonly Alignment2 alignment;
	private int ringStart;
	private AudioChunk[] ring;
	private readonly int period;
	protected override void ReleaseResources() {
		ring = null;
		base.ReleaseResources();
	}
	protected override void ReadRows(int row, AudioChunk output) {
		// Row 0 primes the ring so that slots 1 and 2 hold the first pair to interpolate between.
		if (row == 0) {
			FillRing();
		}
		AudioChunk row0 = ring[ringStart];
		// Adding 0 to 3 and masking with 3 walks the four slots circularly from ringStart.
		AudioChunk row1 = ring[ringStart + 1 & 3];
		AudioChunk row2 = ring[ringStart + 2 & 3];
		AudioChunk row3 = ring[ringStart + 3 & 3];
		int fraction = (int)(((long)phase << 16) / period);
		for (int column = 0; column < PixelWidth; ++column) {
			int red0 = row0.GetRed(column);
			int red1 = row1.GetRed(column);
			int red2 = row2.GetRed(column);
			int red3 = row3.GetRed(column);
			// Only red is tested. A negative red in any of the four rows clears the pixel.
			if (red0 < 0 || red1 < 0 || red2 < 0 || red3 < 0) {
				output.Clear(column);
			}
			else {
				int red;
				int green;
				int blue;
				int alpha;
				switch (alignment) {
					case (Alignment2)1:
						red = MathUtil.Clamp(InterpolationFilters.CubicInterpolate(red0, red1, red2, red3, fraction), 0, 16777215);
						green = MathUtil.Clamp(InterpolationFilters.CubicInterpolate(row0.GetGreen(column), row1.GetGreen(column), row2.GetGreen(column), row3.GetGreen(column), fraction), 0, 16777215);
						blue = MathUtil.Clamp(InterpolationFilters.CubicInterpolate(row0.GetBlue(column), row1.GetBlue(column), row2.GetBlue(column), row3.GetBlue(column), fraction), 0, 16777215);
						alpha = MathUtil.Clamp(InterpolationFilters.CubicInterpolate(row0.GetAlpha(column), row1.GetAlpha(column), row2.GetAlpha(column), row3.GetAlpha(column), fraction), 0, 16777215);
						break;
					case (Alignment2)2:
						red = MathUtil.Clamp(InterpolationFilters.Lerp(red1, red2, fraction), 0, 16777215);
						green = MathUtil.Clamp(InterpolationFilters.Lerp(row1.GetGreen(column), row2.GetGreen(column), fraction), 0, 16777215);
						blue = MathUtil.Clamp(InterpolationFilters.Lerp(row1.GetBlue(column), row2.GetBlue(column), fraction), 0, 16777215);
						alpha = MathUtil.Clamp(InterpolationFilters.Lerp(row1.GetAlpha(column), row2.GetAlpha(column), fraction), 0, 16777215);
						break;
					case (Alignment2)3:
						red = MathUtil.Clamp(InterpolationFilters.SelectNearest(red1, red2, fraction), 0, 16777215);
						green = MathUtil.Clamp(InterpolationFilters.SelectNearest(row1.GetGreen(column), row2.GetGreen(column), fraction), 0, 16777215);
						blue = MathUtil.Clamp(InterpolationFilters.SelectNearest(row1.GetBlue(column), row2.GetBlue(column), fraction), 0, 16777215);
						alpha = MathUtil.Clamp(InterpolationFilters.SelectNearest(row1.GetAlpha(column), row2.GetAlpha(column), fraction), 0, 16777215);
						break;
					default:
						red = MathUtil.Clamp(InterpolationFilters.SplineInterpolate(red0, red1, red2, red3, fraction), 0, 16777215);
						green = MathUtil.Clamp(InterpolationFilters.SplineInterpolate(row0.GetGreen(column), row1.GetGreen(column), row2.GetGreen(column), row3.GetGreen(column), fraction), 0, 16777215);
						blue = MathUtil.Clamp(InterpolationFilters.SplineInterpolate(row0.GetBlue(column), row1.GetBlue(column), row2.GetBlue(column), row3.GetBlue(column), fraction), 0, 16777215);
						alpha = MathUtil.Clamp(InterpolationFilters.SplineInterpolate(row0.GetAlpha(column), row1.GetAlpha(column), row2.GetAlpha(column), row3.GetAlpha(column), fraction), 0, 16777215);
						break;
				}
				output.SetPixel(column, red, green, blue, alpha);
			}
		}
		// At most one new source row per output row. On wrap the oldest slot becomes the newest.
		// It is refilled from the input while input.IsValid is false; otherwise the previous
		// newest row is copied in, which repeats the bottom edge.
		phase += step;
		if (phase >= period) {
			phase -= period;
			ringStart = ringStart + 1 & 3;
			if (!input.IsValid) {
				input.IndexOf(row0);
			}
			else row3.CopyTo(0, row0, 0, PixelWidth);
		}
		EmitRow(output);
	}
	/// <summary>
	/// Follows ReadRows' ring and phase updates for each skipped row, filling the ring first when
	/// Channels is 0, without computing any pixels.
	/// </summary>
	protected override void DiscardRows(int rows) {
		if (Channels == 0) FillRing();
		for (;rows-- > 0; ) {
			AudioChunk row0 = ring[ringStart];
			AudioChunk row3 = ring[ringStart + 3 & 3];
			phase += step;
			if (phase >= period) {
				phase -= period;
				ringStart = ringStart + 1 & 3;
				if (!input.IsValid) {
					input.IndexOf(row0);
				}
				else row3.CopyTo(0, row0, 0, PixelWidth);
			}
		}
	}
	/// <summary>
	/// Width stays the source's and height is the requested one. The stepper and four row slots are
	/// set up only when NeedsBuffer is set.
	/// </summary>
	internal CubicResampleFilter(Axes axes, [Borrowed] IMutableMeasurement source, int height, Alignment2 alignment): base(axes, source)
	{
		this.alignment = alignment;
		InheritGeometry(source, null);
		InheritColor(source, null);
		InheritMetadata(source, null);
		SetColorMapping(source.Mode);
		SetSize(source.Count, height, source.Render | RenderFlags2.Wide);
		if (!NeedsBuffer)
			return;
		int span;
		int start;
		int increment;
		if (Coverage == (Visibility)1)
		{
			// Edge alignment maps output row r to r·(Precision−1)/(height−1).
			span = height - 1;
			start = 0;
			increment = source.Precision - 1;
		}
		else
		{
			// Centre alignment in units of 1/(2·height) of a source row, the vertical form of the
			// horizontal resampler's setup.
			span = height << 1;
			start = height + source.Precision;
			increment = source.Precision << 1;
		}
		period = span;
		phase = start;
		step = increment;
		ring = new AudioChunk[4];
		ring[0] = AudioChunk.Create(source);
		ring[1] = AudioChunk.Create(source);
		ring[2] = AudioChunk.Create(source);
		ring[3] = AudioChunk.Create(source);
	}

	/// <summary>
	/// Coverage 0 puts source row 0 in slots 0 to 2 and row 1 in slot 3, so the window starts one
	/// row above the image with row 0 repeated. Any other coverage fills slots with rows 0, 0, 1
	/// and 2. Whenever input.IsValid turns true early, the row just read is copied forward instead.
	/// </summary>
	private void FillRing()
	{
		if (Coverage == 0)
		{
			input.IndexOf(ring[0]);
			ring[0].CopyTo(0, ring[1], 0, PixelWidth);
			ring[0].CopyTo(0, ring[2], 0, PixelWidth);
			if (input.IsValid) {
				ring[0].CopyTo(0, ring[3], 0, PixelWidth);
			}
			else
			{
				input.IndexOf(ring[3]);
				return;
			}
		}
		else
		{
			input.IndexOf(ring[0]);
			ring[0].CopyTo(0, ring[1], 0, PixelWidth);
			if (input.IsValid) {
				ring[1].CopyTo(0, ring[2], 0, PixelWidth);
			}
			else {
				input.IndexOf(ring[2]);
			}
			if (input.IsValid) {
				ring[2].CopyTo(0, ring[3], 0, PixelWidth);
			}
			else
			{
				input.IndexOf(ring[3]);
			}
		}
	}
}

/// <summary>
/// A <see cref="AverageShrinkFilter"/> class specifying an image stream that
/// shrinks the source vertically to a given height by averaging the covered
/// source rows.
/// </summary>
sealed class AverageShrinkFilter:ImageFilterBase
{
	/// <summary>
	/// Units of 1/RowCount of a source row still needed by the current output row. It starts at
	/// input.Precision, the units one output row covers.
	/// </summary>
	private int remaining;
	/// <summary>
	/// Per-pixel flag, set when any contributing row has a negative red.
	/// </summary>
	private bool[] invalid;
	private AudioChunk buffer;
	/// <summary>
	/// Running weighted sums and the latest row's values, four entries per pixel.
	/// </summary>
	private long[] sums;
	private int[] samples;
	protected override void ReleaseResources() {
		buffer = null;
		sums = null;
		samples = null;
		invalid = null;
		base.ReleaseResources();
	}
	/// <summary>
	/// Averages source rows into one output row. The weighting is the same as in BoxBlurFilter, but
	/// RowCount is the unit and input.Precision is the total.
	/// </summary>
	protected override void ReadRows(int row, AudioChunk output) {
		// Same weighting as the horizontal box filter. Example: 5 source rows into 2 gives weights
		// 2, 2, 1 for the first output row, and the last row's remaining unit is carried forward.
		while (remaining > 0) {
			input.IndexOf(buffer);
			long weight = remaining > RowCount ? RowCount : remaining;
			// The three increments inside the body plus the loop's own step move index by four,
			// one pixel per pass.
			for (int index = 0; index < PixelWidth * 4; ++index) {
				ref bool pixelInvalid = ref invalid[index >> 2];
				// The OR keeps a pixel invalid once any row has marked it; only the first of the
				// four values is tested.
				pixelInvalid = pixelInvalid | (samples[index] = buffer.Values[index]) < 0;
				sums[index] += samples[index] * weight;
				++index;
				samples[index] = buffer.Values[index];
				sums[index] += samples[index] * weight;
				++index;
				samples[index] = buffer.Values[index];
				sums[index] += samples[index] * weight;
				++index;
				samples[index] = buffer.Values[index];
				sums[index] += samples[index] * weight;
			}
			remaining -= RowCount;
		}
		// A flagged pixel is cleared as a whole. Otherwise each of its four sums is divided by
		// input.Precision, the total units per output row.
		for (int index = 0; index < PixelWidth * 4; ++index) {
			if (invalid[index >> 2]) {
				output.Clear(index >> 2);
			}
			else {
				output.Values[index] = (int)(sums[index] / input.Precision);
				output.Values[++index] = (int)(sums[index] / input.Precision);
				output.Values[++index] = (int)(sums[index] / input.Precision);
				output.Values[++index] = (int)(sums[index] / input.Precision);
				// Rewinds to the pixel's first value so the carry lines below can walk the same
				// four entries.
				index -= 3;
			}
			// The carry comes from the last row read, whose −remaining units belong to the next
			// output row. Validity restarts from that row alone, and the carry is kept even after
			// a cleared pixel.
			invalid[index >> 2] = samples[index] < 0;
			sums[index] = (long)samples[index] * (-remaining);
			sums[++index] = (long)samples[index] * (-remaining);
			sums[++index] = (long)samples[index] * (-remaining);
			sums[++index] = (long)samples[index] * (-remaining);
		}
		remaining += input.Precision;
		EmitRow(output);
	}
	/// <summary>
	/// Runs the same accumulation and carry as ReadRows for each skipped row, so the sums stay
	/// aligned, but writes no output.
	/// </summary>
	protected override void DiscardRows(int rows) {
		for (;rows-- > 0; ) {
			while (remaining > 0) {
				input.IndexOf(buffer);
				long weight = remaining > RowCount ? RowCount : remaining;
				for (int index = 0; index < PixelWidth * 4; ++index) {
					ref bool pixelInvalid = ref invalid[index >> 2];
					pixelInvalid = pixelInvalid | (samples[index] = buffer.Values[index]) < 0;
					sums[index] += samples[index] * weight;
					++index;
					samples[index] = buffer.Values[index];
					sums[index] += samples[index] * weight;
					++index;
					samples[index] = buffer.Values[index];
					sums[index] += samples[index] * weight;
					++index;
					samples[index] = buffer.Values[index];
					sums[index] += samples[index] * weight;
				}
				remaining -= RowCount;
			}
			for (int index = 0; index < PixelWidth * 4; ++index) {
				invalid[index >> 2] = samples[index] < 0;
				sums[index] = (long)samples[index] * (-remaining);
				++index;
				sums[index] = (long)samples[index] * (-remaining);
				++index;
				sums[index] = (long)samples[index] * (-remaining);
				++index;
				sums[index] = (long)samples[index] * (-remaining);
			}
			remaining += input.Precision;
		}
	}
	internal AverageShrinkFilter(Axes axes, [Borrowed] IMutableMeasurement source, int height): base(axes, source)
	{
		InheritGeometry(input, null);
		InheritColor(input, null);
		InheritMetadata(input, null);
		SetColorMapping(input.Mode);
		SetSize(source.Count, height, source.Render | RenderFlags2.Wide);
		// Set before the NeedsBuffer check, so the first output row always starts needing a full
		// input.Precision of units.
		remaining = source.Precision;
		if (!NeedsBuffer)
			return;
		buffer = AudioChunk.Create(source);
		sums = new long[PixelWidth * 4];
		samples = new int[PixelWidth * 4];
		invalid = new bool[PixelWidth];
	}
}

/// <summary>
/// A <see cref="UnsharpMaskSource"/> class specifying a source for an image
/// sharpened by the difference between its detail and a downsampled copy.
/// </summary>
sealed class UnsharpMaskSource:FilteredImageValue
{
	/// <summary>
	/// detail is the image sharpened against its own blurred copy; scale weights the difference,
	/// and downsample is the shrink factor for the blur.
	/// </summary>
	private readonly IUnitValue detail;
	private readonly int downsample;
	private readonly float scale;
	public override int GetHashCode() => HashCodeCombiner.MixInt(base.GetHashCode(), 1521334364);
	protected override bool IsSameImage(DescribedImageValue other) {
		if ((!(other is UnsharpMaskSource source))) {
			return false;
		}
		// The float scale is compared with MathUtil.AreClose, not exact equality.
		return detail.Equals(source.detail) && MathUtil.AreClose(scale, source.scale) && downsample == source.downsample && sourceImage.Equals(source.sourceImage) && base.IsSameImage(other);
	}
	protected override IMutableMeasurement CreateReader(Axes axes)
	{
		IMutableMeasurement value = sourceImage.Normalize(axes);
		IMutableMeasurement blurred = detail.Normalize(axes);
		// The blur comes from shrinking detail by downsample in each dimension, at least 1 pixel,
		// then enlarging it back to its original size with alignment 0. Example: 600×400 with
		// factor 6 goes to 100×66 and back to 600×400.
		blurred = ((ISelfFactory<IMutableMeasurement>)((ISelfFactory<IMutableMeasurement>)blurred).CreateGrid(MathUtil.Max(1, blurred.Count / downsample), MathUtil.Max(1, blurred.Precision / downsample), (Alignment2)0)).CreateGrid(blurred.Count, blurred.Precision, (Alignment2)0);
		// detail is normalized a second time, so the sharp and blurred streams read independently.
		IMutableMeasurement sharp = detail.Normalize(axes);
		return new SharpenCombineSource(axes, value, sharp, blurred, scale);
	}
	/// <summary>
	/// SharpenOp config naming both images with the scale and downsample factor.
	/// </summary>
	protected override ConfigValue CreateConfig() => ImageOperations.Factory.GetShared().SharpenOp.MakeValue().NewInstance().SetConfigured("original", sourceImage).SetConfigured("detail", detail).SetFloat("scale", scale).SetLong("downsample", downsample);
	internal UnsharpMaskSource(IUnitValue original, IUnitValue detail, float scale, int downsample = 6): base(original)
	{
		this.detail = detail;
		this.scale = scale;
		this.downsample = downsample;
	}
}

/// <summary>
/// A <see cref="SharpenCombineSource"/> class specifying an image stream
/// that adds the scaled difference of a detail and a blurred stream to the
/// brightness of an original stream.
/// </summary>
sealed class SharpenCombineSource:ChannelNode
{
	[Borrowed]
	private IMutableMeasurement detailSource;
	[Borrowed]
	private IMutableMeasurement blurredSource;
	[Borrowed]
	private IMutableMeasurement originalSource;
	/// <summary>
	/// Multiplier for the difference between detail and blurred brightness.
	/// </summary>
	private readonly float amount;
	private AudioChunk detailRow;
	private AudioChunk blurredRow;
	private AudioChunk originalRow;
	/// <summary>
	/// All three inputs are swapped for their blanks and the same object is returned.
	/// </summary>
	public override IMutableMeasurement CreateBlank() {
		detailSource = detailSource.CreateBlank();
		blurredSource = blurredSource.CreateBlank();
		originalSource = originalSource.CreateBlank();
		return this;
	}
	protected override void ReleaseResources() {
		originalSource?.Dispose();
		originalSource = null;
		detailSource?.Dispose();
		detailSource = null;
		blurredSource?.Dispose();
		blurredSource = null;
		detailRow = null;
		blurredRow = null;
		originalRow = null;
		base.ReleaseResources();
	}
	/// <summary>
	/// Reads one row from each input in lockstep. An empty original pixel is cleared; an empty
	/// detail or blurred pixel leaves the original pixel unchanged.
	/// </summary>
	protected override void ReadRows(int row, AudioChunk output) {
		originalSource.IndexOf(originalRow);
		detailSource.IndexOf(detailRow);
		blurredSource.IndexOf(blurredRow);
		for (int column = 0; column < PixelWidth; ++column) {
			if (originalRow.IsEmpty(column)) {
				output.Clear(column);
				continue;
			}
			if (detailRow.IsEmpty(column) || blurredRow.IsEmpty(column)) {
				originalRow.CopyTo(column, output, column, 1);
				continue;
			}
			long color = originalRow.GetSample(column, -1L);
			long hsv = PackedColor.ToHsv(color);
			int value = (int)(hsv & 65535L);
			// Brightness is the low 16 bits of the packed HSV. Example: value 30000, amount 1.5,
			// detail 20000 and blurred 18000 give 33000, clamped to 0..65535.
			value = (int)(value + amount * (detailRow.GetHsvValue(column) - blurredRow.GetHsvValue(column)) + 0.5f);
			value = MathUtil.Clamp(value, 0, 65535);
			// Masking with −65536 keeps every bit above the low 16, and with them hue and
			// saturation, while only the value changes. The original 16-bit alpha is set back on
			// the rebuilt colour.
			output.SetSample(column, PackedColor.SetAlphaBits(PackedColor.GetAlpha16(color), PackedColor.FromHsvPacked(hsv & -65536L | value)));
		}
		EmitRow(output);
	}
	/// <summary>
	/// All three inputs skip the same count so later rows stay in lockstep.
	/// </summary>
	protected override void DiscardRows(int rows) {
		originalSource.Resize(rows);
		detailSource.Resize(rows);
		blurredSource.Resize(rows);
	}
	/// <summary>
	/// Each input is wrapped by CreateTaggedOrDefault with this stream's Coverage. The original is
	/// regridded to detail's size so columns match, and output size follows it. SourcePath prefers
	/// detail's path, then the original's.
	/// </summary>
	internal SharpenCombineSource(Axes axes, [Borrowed] IMutableMeasurement original, [Borrowed] IMutableMeasurement detail, [Borrowed] IMutableMeasurement blurred, float amount): base(axes)
	{
		this.amount = amount;
		InheritGeometry(original, detail);
		InheritMetadata(original, detail);
		detailSource = ((ISelfFactory<IMutableMeasurement>)detail).CreateTaggedOrDefault(Coverage, false);
		blurredSource = ((ISelfFactory<IMutableMeasurement>)blurred).CreateTaggedOrDefault(Coverage, false);
		originalSource = ((ISelfFactory<IMutableMeasurement>)((ISelfFactory<IMutableMeasurement>)original).CreateTaggedOrDefault(Coverage, false)).CreateGrid(detailSource.Count, detailSource.Precision, (Alignment2)0);
		SourcePath = FilePath.OrElse(FilePath.PathOf((ErrorContext)detailSource), FilePath.OrElse(FilePath.PathOf((ErrorContext)originalSource), (FilePath)null));
		InheritColor(originalSource, detailSource);
		SetSize(originalSource.Count, originalSource.Precision, originalSource.Render | RenderFlags2.Wide);
		if (!NeedsBuffer)
			return;
		originalRow = AudioChunk.Create(originalSource);
		detailRow = AudioChunk.Create(detailSource);
		blurredRow = AudioChunk.Create(blurredSource);
	}
}

/// <summary>
/// A <see cref="CloneSource"/> class specifying an image source that yields
/// a new reader over the normalized source image.
/// </summary>
sealed class CloneSource:FilteredImageValue
{
	/// <summary>
	/// Mixes the base hash with a per-class constant, the same pattern as the other sources here.
	/// </summary>
	public override int GetHashCode() => HashCodeCombiner.MixInt(base.GetHashCode(), 1579075679);
	/// <summary>
	/// Every call returns a separate reader made by CreateNew on the normalized source.
	/// </summary>
	protected override IMutableMeasurement CreateReader(Axes axes) => sourceImage.Normalize(axes).CreateNew();
	/// <summary>
	/// Records only the source image, under the SmoothOp operation.
	/// </summary>
	protected override ConfigValue CreateConfig() => ImageOperations.Factory.GetShared().SmoothOp.MakeValue().NewInstance().SetConfigured("image", sourceImage);
	internal CloneSource(IUnitValue image): base(image)
	{
	}
}
