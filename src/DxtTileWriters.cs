/// <summary>
/// Converts 4x4-texel blocks between a ColorBuffer of 64-bit samples and block-compressed bytes in
/// Data, and splits those bytes into separately compressed streams. On encode, ReadTexels loads one
/// block at a time into shared work arrays through FitEndpoints or LoadAlphaChannel, then writes it
/// with WriteAlphaBlock and one of the color-index writers. On decode, WriteTexels rebuilds
/// palettes with ReadAlphaIndices and ReadColorIndices. EncodeLevel cuts every block into per-field
/// streams and appends each one through RangeCoder. WriteLevel must read those streams back with
/// the matching Store calls in the same order. The work arrays belong to the instance, so blocks
/// are handled strictly one after another.
/// </summary>
internal abstract class BlockCompressorBase : SampleLevel
{
	/// <summary>
	/// Alpha levels 0..255 of the current block after FitEndpoints or LoadAlphaChannel.
	/// WriteAlphaBlock overwrites them in place with 3-bit indices. On decode, ReadAlphaIndices
	/// stores the 8-entry level table here instead.
	/// </summary>
	protected int[] PixelLevels;

	/// <summary>
	/// MaxLevel and MinLevel are the largest and smallest alpha level of the current block. The
	/// loaders reset them to 0 and 255 before each scan, so the first texel sets both.
	/// </summary>
	protected int MaxLevel;

	protected int MinLevel;

	/// <summary>
	/// BlueValues, GreenValues and RedValues hold per-texel channels scaled to 0..1. FitEndpoints
	/// subtracts the block mean from them, so after it returns they hold deviations rather than
	/// colors.
	/// </summary>
	protected float[] BlueValues;

	/// <summary>
	/// Four-entry palette rebuilt by ReadColorIndices for each decoded block; each texel picks an
	/// entry with a 2-bit selector.
	/// </summary>
	protected long[] PackedColors;

	/// <summary>
	/// EndpointHigh and EndpointLow are the fitted line ends packed to 16 bits. Their comparison
	/// decides the selector mode and which endpoint is written first.
	/// </summary>
	protected int EndpointHigh;

	protected int EndpointLow;

	/// <summary>
	/// Each texel's position along the fitted axis, scaled so the lowest projection is 0 and the
	/// highest is 1.
	/// </summary>
	protected float[] Fractions;

	protected float[] GreenValues;

	/// <summary>
	/// One 2-bit selector per texel, filled by the index writers before four are packed into a
	/// byte.
	/// </summary>
	protected int[] Selectors;

	protected float[] RedValues;

	/// <summary>
	/// Read together with ChannelOffsets and ChannelBitShifts by index. Mask 31 with shift 0, 2016
	/// with shift 5 and 63488 with shift 11 select fields of 5, 6 and 5 bits of a 16-bit word.
	/// Offset 0 or 2 picks the block's first or second word, giving six fields per block.
	/// </summary>
	protected static readonly int[] ChannelMasks = new int[6] { 31, 2016, 63488, 31, 2016, 63488 };

	protected static readonly int[] ChannelOffsets = new int[6] { 0, 0, 0, 2, 2, 2 };

	protected static readonly int[] ChannelBitShifts = new int[6] { 0, 5, 11, 0, 5, 11 };

	/// <summary>
	/// Every packed selector byte written by WriteColorIndices is replaced by its entry here; there
	/// is one entry per possible byte value.
	/// </summary>
	internal static readonly sbyte[] IndexPermutationA = new sbyte[256]
	{
		0, 2, 1, 3, 8, 10, 9, 11, 4, 6,
		5, 7, 12, 14, 13, 15, 32, 34, 33, 35,
		40, 42, 41, 43, 36, 38, 37, 39, 44, 46,
		45, 47, 16, 18, 17, 19, 24, 26, 25, 27,
		20, 22, 21, 23, 28, 30, 29, 31, 48, 50,
		49, 51, 56, 58, 57, 59, 52, 54, 53, 55,
		60, 62, 61, 63, -128, -126, -127, -125, -120, -118,
		-119, -117, -124, -122, -123, -121, -116, -114, -115, -113,
		-96, -94, -95, -93, -88, -86, -87, -85, -92, -90,
		-91, -89, -84, -82, -83, -81, -112, -110, -111, -109,
		-104, -102, -103, -101, -108, -106, -107, -105, -100, -98,
		-99, -97, -80, -78, -79, -77, -72, -70, -71, -69,
		-76, -74, -75, -73, -68, -66, -67, -65, 64, 66,
		65, 67, 72, 74, 73, 75, 68, 70, 69, 71,
		76, 78, 77, 79, 96, 98, 97, 99, 104, 106,
		105, 107, 100, 102, 101, 103, 108, 110, 109, 111,
		80, 82, 81, 83, 88, 90, 89, 91, 84, 86,
		85, 87, 92, 94, 93, 95, 112, 114, 113, 115,
		120, 122, 121, 123, 116, 118, 117, 119, 124, 126,
		125, 127, -64, -62, -63, -61, -56, -54, -55, -53,
		-60, -58, -59, -57, -52, -50, -51, -49, -32, -30,
		-31, -29, -24, -22, -23, -21, -28, -26, -27, -25,
		-20, -18, -19, -17, -48, -46, -47, -45, -40, -38,
		-39, -37, -44, -42, -43, -41, -36, -34, -35, -33,
		-16, -14, -15, -13, -8, -6, -7, -5, -12, -10,
		-11, -9, -4, -2, -3, -1
	};

	/// <summary>
	/// Same indexing as IndexPermutationA, but used by WriteColorIndicesAlt.
	/// </summary>
	internal static readonly sbyte[] IndexPermutationB = new sbyte[256]
	{
		0, 2, 3, 1, 8, 10, 11, 9, 12, 14,
		15, 13, 4, 6, 7, 5, 32, 34, 35, 33,
		40, 42, 43, 41, 44, 46, 47, 45, 36, 38,
		39, 37, 48, 50, 51, 49, 56, 58, 59, 57,
		60, 62, 63, 61, 52, 54, 55, 53, 16, 18,
		19, 17, 24, 26, 27, 25, 28, 30, 31, 29,
		20, 22, 23, 21, -128, -126, -125, -127, -120, -118,
		-117, -119, -116, -114, -113, -115, -124, -122, -121, -123,
		-96, -94, -93, -95, -88, -86, -85, -87, -84, -82,
		-81, -83, -92, -90, -89, -91, -80, -78, -77, -79,
		-72, -70, -69, -71, -68, -66, -65, -67, -76, -74,
		-73, -75, -112, -110, -109, -111, -104, -102, -101, -103,
		-100, -98, -97, -99, -108, -106, -105, -107, -64, -62,
		-61, -63, -56, -54, -53, -55, -52, -50, -49, -51,
		-60, -58, -57, -59, -32, -30, -29, -31, -24, -22,
		-21, -23, -20, -18, -17, -19, -28, -26, -25, -27,
		-16, -14, -13, -15, -8, -6, -5, -7, -4, -2,
		-1, -3, -12, -10, -9, -11, -48, -46, -45, -47,
		-40, -38, -37, -39, -36, -34, -33, -35, -44, -42,
		-41, -43, 64, 66, 67, 65, 72, 74, 75, 73,
		76, 78, 79, 77, 68, 70, 71, 69, 96, 98,
		99, 97, 104, 106, 107, 105, 108, 110, 111, 109,
		100, 102, 103, 101, 112, 114, 115, 113, 120, 122,
		123, 121, 124, 126, 127, 125, 116, 118, 119, 117,
		80, 82, 83, 81, 88, 90, 91, 89, 92, 94,
		95, 93, 84, 86, 87, 85
	};

	/// <summary>
	/// Decodes one stream holding a single byte per block. RangeCoder fills scratch, and
	/// FilterForward runs over it as a grid of width/4 by height/4 bytes, each at least 1. The
	/// bytes are then scattered in row order to offset start of each stride-byte block. Must mirror
	/// a ReadTile call with the same stride and start.
	/// </summary>
	protected void StoreTile(int stride, int start, ByteBuffer source, int column, int row, int width, int height, ByteBuffer scratch)
	{
		RangeCoder.Decompress(source, scratch.Rewind());
		PredictiveFilter.FilterForward(scratch.Flip(), 0, MathUtil.Max(1, width / 4), MathUtil.Max(1, height / 4));
		for (int i = 0; i < height; i += 4)
		{
			// Block address: the row offset from row + i, plus block column times stride, plus the
			// byte inside the block.
			int position = (row + i) * rowBytes + column * stride + start;
			for (int j = 0; j < width; j += 4)
			{
				Data.SetByteAt(position, scratch.ReadByte());
				position += stride;
			}
		}
	}

	/// <summary>
	/// Decodes six consecutive streams, one per ChannelMasks field, and merges each into the 16-bit
	/// words at start and start + 2 of every block. Each write keeps the bits outside its field, so
	/// the passes don't disturb each other. The stream order must still match ReadTileSet.
	/// </summary>
	protected void StoreTileSet(int stride, int start, ByteBuffer source, int column, int row, int width, int height, ByteBuffer scratch)
	{
		for (int channel = 0; channel < 6; channel++)
		{
			int shift = ChannelBitShifts[channel];
			int keepMask = ~ChannelMasks[channel];
			RangeCoder.Decompress(source, scratch.Rewind());
			PredictiveFilter.FilterForward(scratch.Flip(), 0, MathUtil.Max(1, width / 4), MathUtil.Max(1, height / 4));
			for (int i = 0; i < height; i += 4)
			{
				int position = (row + i) * rowBytes + column * stride + start + ChannelOffsets[channel];
				for (int j = 0; j < width; j += 4)
				{
					short current = Data.GetInt16At(position);
					// Example: for channel 1, keepMask clears bits 5..10 and the new byte is
					// shifted left 5 into them.
					Data.SetInt16At(position, (short)((current & keepMask) | ((scratch.ReadByte() & 0xFF) << shift)));
					position += stride;
				}
			}
		}
	}

	/// <summary>
	/// Copies raw bytes per block with no predictive filter: 6 bytes at pairOffset (a little-endian
	/// int then short), then 4 bytes at wordOffset. A negative offset skips that part, and the read
	/// order matches the write order in ReadTileRows.
	/// </summary>
	protected void StoreTileRows(int stride, int wordOffset, int pairOffset, ByteBuffer source, int column, int row, int width, int height, ByteBuffer scratch)
	{
		RangeCoder.Decompress(source, scratch.Rewind());
		scratch.Flip();
		for (int i = 0; i < height; i += 4)
		{
			int position = (row + i) * rowBytes + column * stride;
			for (int j = 0; j < width; j += 4)
			{
				if (pairOffset >= 0)
				{
					Data.SetInt32At(position + pairOffset, scratch.ReadInt(ByteOrder.LittleEndian));
					Data.SetInt16At(position + pairOffset + 4, scratch.ReadShort(ByteOrder.LittleEndian));
				}
				if (wordOffset >= 0)
				{
					Data.SetInt32At(position + wordOffset, scratch.ReadInt(ByteOrder.LittleEndian));
				}
				position += stride;
			}
		}
	}

	/// <summary>
	/// Gathers the byte at offset start of every block, runs FilterInverse over the same grid
	/// StoreTile uses, and appends the compressed result to target at offset. Returning the new
	/// offset lets calls chain into one output.
	/// </summary>
	protected int ReadTile(int stride, int start, ByteBuffer target, int column, int row, int width, int height, ByteBuffer scratch, int offset = 0)
	{
		scratch.Rewind();
		for (int i = 0; i < height; i += 4)
		{
			int position = (row + i) * rowBytes + column * stride + start;
			for (int j = 0; j < width; j += 4)
			{
				scratch.PutByte(Data.GetByteAt(position));
				position += stride;
			}
		}
		PredictiveFilter.FilterInverse(scratch, 0, MathUtil.Max(1, width / 4), MathUtil.Max(1, height / 4));
		offset = RangeCoder.CompressWithOffset(scratch.Flip(), target, offset);
		return offset;
	}

	/// <summary>
	/// Encodes six streams, one per field. Each pass extracts a field from its 16-bit word as one
	/// byte per block, filters and compresses it, then advances offset.
	/// </summary>
	protected int ReadTileSet(int stride, int start, ByteBuffer target, int column, int row, int width, int height, ByteBuffer scratch, int offset = 0)
	{
		for (int channel = 0; channel < 6; channel++)
		{
			int shift = ChannelBitShifts[channel];
			int mask = ChannelMasks[channel];
			scratch.Rewind();
			for (int i = 0; i < height; i += 4)
			{
				int position = (row + i) * rowBytes + column * stride + start + ChannelOffsets[channel];
				for (int j = 0; j < width; j += 4)
				{
					int value = Data.GetInt16At(position);
					position += stride;
					// Masking before the shift drops the sign-extension bits from GetInt16At, so
					// the top field yields 0..31.
					scratch.PutByte((sbyte)((value & mask) >> shift));
				}
			}
			PredictiveFilter.FilterInverse(scratch, 0, MathUtil.Max(1, width / 4), MathUtil.Max(1, height / 4));
			offset = RangeCoder.CompressWithOffset(scratch.Flip(), target, offset);
		}
		return offset;
	}

	/// <summary>
	/// Writes each block's pair and word bytes little-endian in the order StoreTileRows reads them
	/// back, then compresses them unfiltered.
	/// </summary>
	protected int ReadTileRows(int stride, int wordOffset, int pairOffset, ByteBuffer target, int column, int row, int width, int height, ByteBuffer scratch, int offset = 0)
	{
		scratch.Rewind();
		for (int i = 0; i < height; i += 4)
		{
			int position = (row + i) * rowBytes + column * stride;
			for (int j = 0; j < width; j += 4)
			{
				if (pairOffset >= 0)
				{
					scratch.WriteInt(Data.GetInt32At(position + pairOffset), ByteOrder.LittleEndian);
					scratch.WriteShort(Data.GetInt16At(position + pairOffset + 4), ByteOrder.LittleEndian);
				}
				if (wordOffset >= 0)
				{
					scratch.WriteInt(Data.GetInt32At(position + wordOffset), ByteOrder.LittleEndian);
				}
				position += stride;
			}
		}
		offset = RangeCoder.CompressWithOffset(scratch.Flip(), target, offset);
		return offset;
	}

	/// <summary>
	/// Drops the work arrays; AllocateBuffers and EnsureBuffers recreate them on the next use.
	/// </summary>
	protected override void ReleaseResources()
	{
		PixelLevels = null;
		BlueValues = null;
		PackedColors = null;
		Fractions = null;
		GreenValues = null;
		Selectors = null;
		RedValues = null;
		base.ReleaseResources();
	}

	/// <summary>
	/// Reads an 8-byte alpha block. The two endpoint bytes, passed through
	/// ChannelScale.Expand8To16, build an 8-entry table at PixelLevels[start | 0..7]. The return
	/// value holds the next 6 bytes as 16 indices of 3 bits, first texel lowest. Because the table
	/// is addressed with start | i, start needs its low three bits clear.
	/// </summary>
	protected long ReadAlphaIndices(int start)
	{
		int first;
		PixelLevels[start] = first = ChannelScale.Expand8To16(Data.ReadByte() & 0xFF);
		int second;
		PixelLevels[start | 1] = second = ChannelScale.Expand8To16(Data.ReadByte() & 0xFF);
		// When first > second there are six interpolated levels; otherwise four, plus fixed 0 and
		// 65535. Example with first 65535 and second 0: entry 2 is (6*65535 + 3) / 7 = 56173.
		if (first > second)
		{
			for (int i = 2; i <= 7; i++)
			{
				PixelLevels[start | i] = ((8 - i) * first + (i - 1) * second + 3) / 7;
			}
		}
		else
		{
			for (int i = 2; i <= 5; i++)
			{
				PixelLevels[start | i] = ((6 - i) * first + (i - 1) * second + 2) / 5;
			}
			PixelLevels[start | 6] = 0;
			PixelLevels[start | 7] = 65535;
		}
		// Operands are evaluated left to right, so bytes are read in stream order and land from
		// bit 0 upward. The 0xFFL masks keep shifts of 24 and more in 64-bit arithmetic.
		return (long)(Data.ReadByte() & 0xFF) | (long)((Data.ReadByte() & 0xFF) << 8) | ((Data.ReadByte() & 0xFF) << 16) | ((Data.ReadByte() & 0xFFL) << 24) | ((Data.ReadByte() & 0xFFL) << 32) | ((Data.ReadByte() & 0xFFL) << 40);
	}

	/// <summary>
	/// Reads an 8-byte color block: two 16-bit endpoints into PackedColors[0..1], two derived
	/// entries, then returns the 32-bit index word at 2 bits per texel. With allowTransparent and
	/// first &lt;= second, entry 2 is the endpoint average and entry 3 is 0. Otherwise entries 2
	/// and 3 are interpolated at 21845 and 43690, one and two thirds of 65535.
	/// </summary>
	protected int ReadColorIndices(bool allowTransparent)
	{
		int first = Data.ReadInt16() & 0xFFFF;
		int second = Data.ReadInt16() & 0xFFFF;
		PackedColors[0] = PackedColor.FromRgb565Opaque(first, false);
		PackedColors[1] = PackedColor.FromRgb565Opaque(second, false);
		if (!allowTransparent || first > second)
		{
			PackedColors[2] = PackedColor.Lerp(PackedColors[0], PackedColors[1], 21845);
			PackedColors[3] = PackedColor.Lerp(PackedColors[0], PackedColors[1], 43690);
		}
		else
		{
			PackedColors[2] = PackedColor.Average(PackedColors[0], PackedColors[1]);
			PackedColors[3] = 0L;
		}
		if (flag)
		{
			for (int i = 0; i < 4; i++)
			{
				PackedColors[i] = PackedColor.ToGamma(PackedColors[i], true);
			}
		}
		return Data.ReadInt32();
	}

	/// <summary>
	/// Allocates only what the decode paths need: alpha decoding uses PixelLevels, color decoding
	/// uses PackedColors.
	/// </summary>
	protected void AllocateBuffers(bool levels, bool colors)
	{
		if (levels && PixelLevels == null)
		{
			PixelLevels = new int[16];
		}
		if (colors && PackedColors == null)
		{
			PackedColors = new long[4];
		}
	}

	/// <summary>
	/// Encodes the block's alpha from PixelLevels, MinLevel and MaxLevel as 8 bytes: max, min, then
	/// two 3-byte groups of eight 3-bit indices.
	/// </summary>
	protected void WriteAlphaBlock()
	{
		int range = MaxLevel - MinLevel;
		// A flat block needs no indices. It becomes eight zero bytes when the level is 0;
		// otherwise MinLevel, 0, and zero indices, which decode to entry 0, the first byte.
		if (range == 0)
		{
			if (MinLevel == 0)
			{
				Data.PutLong(0L);
				return;
			}
			Data.PutByte((sbyte)MinLevel);
			Data.PutByte((sbyte)0);
			Data.PutShort((short)0);
			Data.PutInt32(0);
			return;
		}
		for (int i = 0; i < 16; i++)
		{
			// step runs from 0 at MinLevel to 8 at MaxLevel. The switch maps 7 and 8 to index 0
			// (the MaxLevel byte), 0 to index 1 (MinLevel), and 1..6 to 7..2. Example: Min 0, Max
			// 255, level 128 gives (128 << 3) / 255 = 4, so index 4.
			int step = ((PixelLevels[i] - MinLevel) << 3) / range;
			switch (step)
			{
			case 0:
				PixelLevels[i] = 1;
				break;
			case 7:
				PixelLevels[i] = 0;
				break;
			default:
				PixelLevels[i] = 8 - step;
				break;
			}
		}
		Data.PutByte((sbyte)MaxLevel);
		Data.PutByte((sbyte)MinLevel);
		// Eight 3-bit indices fill 24 bits, which are written low byte first as three bytes.
		int bits = PixelLevels[0] | (PixelLevels[1] << 3) | (PixelLevels[2] << 6) | (PixelLevels[3] << 9) | (PixelLevels[4] << 12) | (PixelLevels[5] << 15) | (PixelLevels[6] << 18) | (PixelLevels[7] << 21);
		Data.PutByte((sbyte)bits);
		Data.PutByte((sbyte)(bits >> 8));
		Data.PutByte((sbyte)(bits >> 16));
		bits = PixelLevels[8] | (PixelLevels[9] << 3) | (PixelLevels[10] << 6) | (PixelLevels[11] << 9) | (PixelLevels[12] << 12) | (PixelLevels[13] << 15) | (PixelLevels[14] << 18) | (PixelLevels[15] << 21);
		Data.PutByte((sbyte)bits);
		Data.PutByte((sbyte)(bits >> 8));
		Data.PutByte((sbyte)(bits >> 16));
	}

	/// <summary>
	/// Loads the 4x4 block at (left, top). Alpha (bits 48..63 divided by 257) goes to PixelLevels
	/// with MinLevel and MaxLevel. Red, green and blue (bits 32, 16 and 0) are scaled to 0..1,
	/// passed through Color.SrgbToLinear when flag is set, and centered on their mean. A line is
	/// fitted through them, its ends packed as EndpointLow and EndpointHigh, and Fractions gets
	/// each texel's 0..1 position.
	/// </summary>
	protected void FitEndpoints(ColorBuffer buffer, int left, int top)
	{
		long[] samples = ((SampleBuffer<long>)buffer).Samples;
		MinLevel = 255;
		MaxLevel = 0;
		float meanBlue = 0f;
		float meanGreen = 0f;
		float meanRed = 0f;
		int i = 0;
		while (i < 16)
		{
			// i counts all 16 texels; i >> 2 picks the block row, and the inner loop walks its
			// four texels.
			int offset = buffer.Offset(left, top + (i >> 2));
			for (int j = 0; j < 4; j++)
			{
				long sample = samples[offset++];
				int level;
				PixelLevels[i] = level = (int)((sample >> 48) & 0xFFFF) / 257;
				if (level < MinLevel)
				{
					MinLevel = level;
				}
				if (level > MaxLevel)
				{
					MaxLevel = level;
				}
				int red = (int)((sample >> 32) & 0xFFFF);
				int green = (int)((sample >> 16) & 0xFFFF);
				int blue = (int)(sample & 0xFFFF);
				if (flag)
				{
					red = Color.SrgbToLinear(red);
					green = Color.SrgbToLinear(green);
					blue = Color.SrgbToLinear(blue);
				}
				meanRed += (RedValues[i] = red / 65535f);
				meanGreen += (GreenValues[i] = green / 65535f);
				meanBlue += (BlueValues[i] = blue / 65535f);
				i++;
			}
		}
		// 0.0625 is 1/16, which turns the sums into means.
		meanRed *= 0.0625f;
		meanGreen *= 0.0625f;
		meanBlue *= 0.0625f;
		float sumRedRed = 0f;
		float sumRedGreen = 0f;
		float sumRedBlue = 0f;
		float sumGreenGreen = 0f;
		float sumGreenBlue = 0f;
		float sumBlueBlue = 0f;
		float axisRed = 0f;
		float axisGreen = 0f;
		float axisBlue = 0f;
		// Accumulates covariance sums of the centered values, reusing the axis variables as
		// temporaries.
		for (i = 0; i < 16; i++)
		{
			axisRed = (RedValues[i] -= meanRed);
			axisGreen = (GreenValues[i] -= meanGreen);
			axisBlue = (BlueValues[i] -= meanBlue);
			sumRedRed += axisRed * axisRed;
			sumRedGreen += axisRed * axisGreen;
			sumRedBlue += axisRed * axisBlue;
			sumGreenGreen += axisGreen * axisGreen;
			sumGreenBlue += axisGreen * axisBlue;
			sumBlueBlue += axisBlue * axisBlue;
		}
		// Axis components start as the square roots of each channel's sum of squares.
		axisRed = ((sumRedRed != 0f) ? MathUtil.Sqrt(sumRedRed) : 0f);
		axisGreen = ((sumGreenGreen != 0f) ? MathUtil.Sqrt(sumGreenGreen) : 0f);
		axisBlue = ((sumBlueBlue != 0f) ? MathUtil.Sqrt(sumBlueBlue) : 0f);
		// Each branch handles one ordering of the three spreads and tests the strongest channel
		// first. Negating a component also negates the sums the remaining tests read, so they see
		// the adjusted direction.
		if (axisRed > axisGreen && axisRed > axisBlue)
		{
			if (axisGreen > axisBlue)
			{
				if (sumRedGreen + sumRedBlue < 0f)
				{
					axisRed = 0f - axisRed;
					sumRedGreen = 0f - sumRedGreen;
					sumRedBlue = 0f - sumRedBlue;
				}
				if (sumRedGreen + sumGreenBlue < 0f)
				{
					axisGreen = 0f - axisGreen;
					sumGreenBlue = 0f - sumGreenBlue;
				}
				if (sumRedBlue + sumGreenBlue < 0f)
				{
					axisBlue = 0f - axisBlue;
				}
			}
			else
			{
				if (sumRedGreen + sumRedBlue < 0f)
				{
					axisRed = 0f - axisRed;
					sumRedGreen = 0f - sumRedGreen;
					sumRedBlue = 0f - sumRedBlue;
				}
				if (sumRedBlue + sumGreenBlue < 0f)
				{
					axisBlue = 0f - axisBlue;
					sumGreenBlue = 0f - sumGreenBlue;
				}
				if (sumRedGreen + sumGreenBlue < 0f)
				{
					axisGreen = 0f - axisGreen;
				}
			}
		}
		else if (axisGreen > axisBlue)
		{
			if (axisRed > axisBlue)
			{
				if (sumRedGreen + sumGreenBlue < 0f)
				{
					axisGreen = 0f - axisGreen;
					sumRedGreen = 0f - sumRedGreen;
					sumGreenBlue = 0f - sumGreenBlue;
				}
				if (sumRedGreen + sumRedBlue < 0f)
				{
					axisRed = 0f - axisRed;
					sumRedBlue = 0f - sumRedBlue;
				}
				if (sumRedBlue + sumGreenBlue < 0f)
				{
					axisBlue = 0f - axisBlue;
				}
			}
			else
			{
				if (sumRedGreen + sumGreenBlue < 0f)
				{
					axisGreen = 0f - axisGreen;
					sumRedGreen = 0f - sumRedGreen;
					sumGreenBlue = 0f - sumGreenBlue;
				}
				if (sumRedBlue + sumGreenBlue < 0f)
				{
					axisBlue = 0f - axisBlue;
					sumRedBlue = 0f - sumRedBlue;
				}
				if (sumRedGreen + sumRedBlue < 0f)
				{
					axisRed = 0f - axisRed;
				}
			}
		}
		else if (axisRed > axisGreen)
		{
			if (sumRedBlue + sumGreenBlue < 0f)
			{
				axisBlue = 0f - axisBlue;
				sumRedBlue = 0f - sumRedBlue;
				sumGreenBlue = 0f - sumGreenBlue;
			}
			if (sumRedGreen + sumRedBlue < 0f)
			{
				axisRed = 0f - axisRed;
				sumRedGreen = 0f - sumRedGreen;
			}
			if (sumRedGreen + sumGreenBlue < 0f)
			{
				axisGreen = 0f - axisGreen;
			}
		}
		else
		{
			if (sumRedBlue + sumGreenBlue < 0f)
			{
				axisBlue = 0f - axisBlue;
				sumRedBlue = 0f - sumRedBlue;
				sumGreenBlue = 0f - sumGreenBlue;
			}
			if (sumRedGreen + sumGreenBlue < 0f)
			{
				axisGreen = 0f - axisGreen;
				sumRedGreen = 0f - sumRedGreen;
			}
			if (sumRedGreen + sumRedBlue < 0f)
			{
				axisRed = 0f - axisRed;
			}
		}
		float length;
		// When all three sums of squares are 0, every texel equals the mean. The axis (1,1,1) then
		// projects every texel to 0.
		if ((length = axisRed * axisRed + axisGreen * axisGreen + axisBlue * axisBlue) > 0f)
		{
			length = MathUtil.Sqrt(length);
			axisRed /= length;
			axisGreen /= length;
			axisBlue /= length;
		}
		else
		{
			axisBlue = 1f;
			axisGreen = 1f;
			axisRed = 1f;
		}
		float high;
		// Projects each centered texel onto the axis, keeping the smallest in low and the largest
		// in high.
		float low = (high = (Fractions[0] = axisRed * RedValues[0] + axisGreen * GreenValues[0] + axisBlue * BlueValues[0]));
		for (int k = 1; k < 16; k++)
		{
			float projection;
			Fractions[k] = projection = axisRed * RedValues[k] + axisGreen * GreenValues[k] + axisBlue * BlueValues[k];
			if (projection < low)
			{
				low = projection;
			}
			else if (projection > high)
			{
				high = projection;
			}
		}
		// Endpoints are the mean moved along the axis to the two extreme projections, packed by
		// PackedColor.ToRgb565.
		EndpointLow = PackedColor.ToRgb565(PackedColor.FromFloats(meanRed + axisRed * low, meanGreen + axisGreen * low, meanBlue + axisBlue * low, 1f), false);
		EndpointHigh = PackedColor.ToRgb565(PackedColor.FromFloats(meanRed + axisRed * high, meanGreen + axisGreen * high, meanBlue + axisBlue * high, 1f), false);
		// high becomes the projection range. A zero range leaves every fraction at 0 instead of
		// dividing. Example: projections -0.2, 0.1 and 0.3 give range 0.5 and fractions 0, 0.6 and
		// 1.
		if ((high -= low) == 0f)
		{
			for (int l = 0; l < 16; l++)
			{
				Fractions[l] = 0f;
			}
			return;
		}
		for (int m = 0; m < 16; m++)
		{
			Fractions[m] = (Fractions[m] - low) / high;
		}
	}

	/// <summary>
	/// Loads one 16-bit lane per texel into PixelLevels as 0..255 and tracks MinLevel and MaxLevel.
	/// channel is multiplied by 16 to form the shift, so 2 selects bits 32..47.
	/// </summary>
	protected void LoadAlphaChannel(ColorBuffer buffer, int left, int top, int channel)
	{
		channel *= 16;
		long[] samples = ((SampleBuffer<long>)buffer).Samples;
		MinLevel = 255;
		MaxLevel = 0;
		int i = 0;
		while (i < 16)
		{
			int offset = buffer.Offset(left, top + (i >> 2));
			for (int j = 0; j < 4; j++)
			{
				long sample = samples[offset++];
				int level;
				PixelLevels[i] = level = (int)((sample >> channel) & 0xFFFF) / 257;
				if (level < MinLevel)
				{
					MinLevel = level;
				}
				if (level > MaxLevel)
				{
					MaxLevel = level;
				}
				i++;
			}
		}
	}

	/// <summary>
	/// Writes the color half of a block whose levels straddle 128. Texels below 128 get selector 3;
	/// the rest get a rounded position 0..2. The smaller endpoint is written first, or 0 first when
	/// both are equal, so ReadColorIndices with allowTransparent takes the branch where entry 3 is
	/// 0.
	/// </summary>
	protected void WriteColorIndices()
	{
		if (EndpointLow < EndpointHigh)
		{
			for (int i = 0; i < 16; i++)
			{
				// Example: fraction 0.3 gives (int)(0.5 + 0.6) = 1, and fraction 0.8 gives
				// (int)2.1 = 2.
				Selectors[i] = ((PixelLevels[i] < 128) ? 3 : MathUtil.Clamp((int)(0.5f + 2f * Fractions[i]), 0, 2));
			}
			Data.PutShort((short)EndpointLow);
			Data.PutShort((short)EndpointHigh);
		}
		else if (EndpointLow > EndpointHigh)
		{
			for (int i = 0; i < 16; i++)
			{
				// The endpoints are swapped on output, so the position is mirrored as 2 minus the
				// rounded value.
				Selectors[i] = ((PixelLevels[i] < 128) ? 3 : (2 - MathUtil.Clamp((int)(0.5f + 2f * Fractions[i]), 0, 2)));
			}
			Data.PutShort((short)EndpointHigh);
			Data.PutShort((short)EndpointLow);
		}
		else
		{
			for (int i = 0; i < 16; i++)
			{
				Selectors[i] = ((PixelLevels[i] < 128) ? 3 : 2);
			}
			Data.PutShort((short)0);
			Data.PutShort((short)EndpointLow);
		}
		// Four 2-bit selectors per byte, first texel lowest, each byte passed through
		// IndexPermutationA.
		Data.PutByte(IndexPermutationA[(Selectors[3] << 6) | (Selectors[2] << 4) | (Selectors[1] << 2) | Selectors[0]]);
		Data.PutByte(IndexPermutationA[(Selectors[7] << 6) | (Selectors[6] << 4) | (Selectors[5] << 2) | Selectors[4]]);
		Data.PutByte(IndexPermutationA[(Selectors[11] << 6) | (Selectors[10] << 4) | (Selectors[9] << 2) | Selectors[8]]);
		Data.PutByte(IndexPermutationA[(Selectors[15] << 6) | (Selectors[14] << 4) | (Selectors[13] << 2) | Selectors[12]]);
	}

	/// <summary>
	/// Writes the color half in four-selector mode with the larger endpoint first, and the fraction
	/// rounded to 0..3. The position is mirrored when the endpoints are swapped. Equal endpoints
	/// write the value, a zero word and zero selectors, then return before the lookup.
	/// </summary>
	protected void WriteColorIndicesAlt()
	{
		if (EndpointLow > EndpointHigh)
		{
			for (int i = 0; i < 16; i++)
			{
				// Example: fraction 0.5 gives (int)(0.5 + 1.5) = 2.
				Selectors[i] = MathUtil.Clamp((int)(0.5f + 3f * Fractions[i]), 0, 3);
			}
			Data.PutShort((short)EndpointLow);
			Data.PutShort((short)EndpointHigh);
		}
		else if (EndpointLow < EndpointHigh)
		{
			for (int i = 0; i < 16; i++)
			{
				Selectors[i] = 3 - MathUtil.Clamp((int)(0.5f + 3f * Fractions[i]), 0, 3);
			}
			Data.PutShort((short)EndpointHigh);
			Data.PutShort((short)EndpointLow);
		}
		else
		{
			Data.PutShort((short)EndpointLow);
			Data.PutShort((short)0);
			Data.PutInt32(0);
			return;
		}
		Data.PutByte(IndexPermutationB[(Selectors[3] << 6) | (Selectors[2] << 4) | (Selectors[1] << 2) | Selectors[0]]);
		Data.PutByte(IndexPermutationB[(Selectors[7] << 6) | (Selectors[6] << 4) | (Selectors[5] << 2) | Selectors[4]]);
		Data.PutByte(IndexPermutationB[(Selectors[11] << 6) | (Selectors[10] << 4) | (Selectors[9] << 2) | Selectors[8]]);
		Data.PutByte(IndexPermutationB[(Selectors[15] << 6) | (Selectors[14] << 4) | (Selectors[13] << 2) | Selectors[12]]);
	}

	/// <summary>
	/// Allocates the encode arrays on first use. alphaOnly skips the color arrays, which only
	/// FitEndpoints and the color index writers touch.
	/// </summary>
	protected void EnsureBuffers(bool alphaOnly)
	{
		if (PixelLevels == null)
		{
			PixelLevels = new int[16];
		}
		if (!alphaOnly)
		{
			if (RedValues == null)
			{
				RedValues = new float[16];
			}
			if (GreenValues == null)
			{
				GreenValues = new float[16];
			}
			if (BlueValues == null)
			{
				BlueValues = new float[16];
			}
			if (Fractions == null)
			{
				Fractions = new float[16];
			}
			if (Selectors == null)
			{
				Selectors = new int[16];
			}
		}
	}

	internal BlockCompressorBase(int width, int height, PixelFormat format, [Borrowed] SampleLevel parent)
		: base(width, height, format, parent)
	{
	}
}
internal sealed class DxtColorTileWriter : BlockCompressorBase
{
	/// <summary>
	/// Bytes 0..3 (the two 16-bit endpoints) come from six field streams and bytes 4..7 from the
	/// row stream, in the order EncodeLevel wrote them.
	/// </summary>
	protected override void WriteLevel(ByteBuffer source, int column, int row, int width, int height, ByteBuffer scratch)
	{
		StoreTileSet(8, 0, source, column, row, width, height, scratch);
		StoreTileRows(8, 4, -1, source, column, row, width, height, scratch);
	}

	protected override int EncodeLevel(ByteBuffer target, int column, int row, int width, int height, ByteBuffer scratch)
	{
		int offset = ReadTileSet(8, 0, target, column, row, width, height, scratch);
		return ReadTileRows(8, 4, -1, target, column, row, width, height, scratch, offset);
	}

	/// <summary>
	/// The largest stream is the row stream at 4 bytes per block, so a 64x64 level needs 256 blocks
	/// times 4 = 1024 bytes.
	/// </summary>
	protected override ByteBuffer CreateScratch()
	{
		return ByteBuffer.Allocate(PaddedWidth2 * PaddedHeight2 * 4 / 16);
	}

	/// <summary>
	/// Decodes each block into buffer at (left, top), clipping at buffer.Height4 and buffer.Width4.
	/// </summary>
	protected override void WriteTexels(ColorBuffer buffer, int left, int top)
	{
		AllocateBuffers(false, true);
		long[] samples = ((SampleBuffer<long>)buffer).Samples;
		for (int i = 0; i < Height2; i += 4)
		{
			for (int j = 0; j < Width2; j += 4)
			{
				int indices = ReadColorIndices(true);
				for (int k = 0; k < 4; k++)
				{
					int pixelRow = top + i + k;
					if (pixelRow >= buffer.Height4)
					{
						break;
					}
					int offset = buffer.Offset(left + j, pixelRow);
					int count = MathUtil.Min(4, buffer.Width4 - left - j);
					for (int l = count; l > 0; l--)
					{
						samples[offset] = PackedColors[indices & 3];
						indices >>= 2;
						offset++;
					}
					// Shifts out the selectors of texels cut off at the right edge, so the next
					// row starts at its own 8 bits. With count 3, 2 more bits go.
					indices >>= 2 * (4 - count);
				}
			}
		}
		Data.Rewind();
	}

	/// <summary>
	/// Blocks with every level at or above 128 use four-selector mode, and mixed blocks use
	/// WriteColorIndices. Blocks entirely below 128 become endpoints 0 and 0 with the -1 word,
	/// making every selector 3, which ReadColorIndices decodes to 0.
	/// </summary>
	protected override void ReadTexels(ColorBuffer buffer, int left, int top)
	{
		EnsureBuffers(false);
		int paddedWidth = Format2.PadToBlock(Width2);
		int paddedHeight = Format2.PadToBlock(Height2);
		ColorBuffer source;
		// When padding enlarges the level, it is copied to the origin of a padded buffer so
		// FitEndpoints can read whole 4x4 blocks.
		if (paddedWidth > Width2 || paddedHeight > Height2)
		{
			source = ColorBuffer.Create(paddedWidth, paddedHeight);
			buffer.CopyTo(source, 0, 0, Width2, Height2, left, top, 1, 1, ErrorCode.None);
			left = (top = 0);
		}
		else
		{
			source = buffer;
		}
		for (int i = 0; i < Height2; i += 4)
		{
			for (int j = 0; j < Width2; j += 4)
			{
				FitEndpoints(source, left + j, top + i);
				if (MinLevel >= 128)
				{
					WriteColorIndicesAlt();
				}
				else if (MaxLevel >= 128)
				{
					WriteColorIndices();
				}
				else
				{
					Data.PutInt32(0);
					Data.PutInt32(-1);
				}
			}
		}
		Data.Rewind();
		if (source != buffer)
		{
			source.MarkDirty();
		}
	}

	internal DxtColorTileWriter(int width, int height, [Borrowed] SampleLevel parent)
		: base(width, height, PixelFormat.Dxt1, parent)
	{
	}
}
internal sealed class DxtAlphaTileWriter : BlockCompressorBase
{
	protected override void WriteLevel(ByteBuffer source, int column, int row, int width, int height, ByteBuffer scratch)
	{
		// Bytes 0 and 1 come from one-byte streams and bytes 8..11 from six field streams. The row
		// stream then supplies bytes 2..7 and 12..15, covering all 16 bytes.
		StoreTile(16, 0, source, column, row, width, height, scratch);
		StoreTile(16, 1, source, column, row, width, height, scratch);
		StoreTileSet(16, 8, source, column, row, width, height, scratch);
		StoreTileRows(16, 12, 2, source, column, row, width, height, scratch);
	}

	protected override int EncodeLevel(ByteBuffer target, int column, int row, int width, int height, ByteBuffer scratch)
	{
		int offset = ReadTile(16, 0, target, column, row, width, height, scratch);
		offset = ReadTile(16, 1, target, column, row, width, height, scratch, offset);
		offset = ReadTileSet(16, 8, target, column, row, width, height, scratch, offset);
		return ReadTileRows(16, 12, 2, target, column, row, width, height, scratch, offset);
	}

	/// <summary>
	/// The row stream carries 6 + 4 = 10 bytes per block, the most of any stream.
	/// </summary>
	protected override ByteBuffer CreateScratch()
	{
		return ByteBuffer.Allocate(PaddedWidth2 * PaddedHeight2 * 10 / 16);
	}

	/// <summary>
	/// Each texel keeps the low 48 bits of its color entry, with its alpha table entry placed in
	/// bits 48..63. Each texel consumes 3 alpha bits and 2 color bits.
	/// </summary>
	protected override void WriteTexels(ColorBuffer buffer, int left, int top)
	{
		AllocateBuffers(true, true);
		long[] samples = ((SampleBuffer<long>)buffer).Samples;
		for (int i = 0; i < Height2; i += 4)
		{
			for (int j = 0; j < Width2; j += 4)
			{
				long alphaIndices = ReadAlphaIndices(0);
				long colorIndices = ReadColorIndices(false);
				for (int k = 0; k < 4; k++)
				{
					int pixelRow = top + i + k;
					if (pixelRow >= buffer.Height4)
					{
						break;
					}
					int offset = buffer.Offset(left + j, pixelRow);
					int count = MathUtil.Min(4, buffer.Width4 - left - j);
					for (int l = count; l > 0; l--)
					{
						samples[offset] = (PackedColors[colorIndices & 3] & 0xFFFFFFFFFFFFL) | ((long)PixelLevels[alphaIndices & 7] << 48);
						alphaIndices >>= 3;
						colorIndices >>= 2;
						offset++;
					}
					// Texels cut off at the right edge still consume their 3 alpha and 2 color
					// bits.
					alphaIndices >>= 3 * (4 - count);
					colorIndices >>= 2 * (4 - count);
				}
			}
		}
		Data.Rewind();
	}

	protected override void ReadTexels(ColorBuffer buffer, int left, int top)
	{
		// WriteAlphaBlock leaves indices in PixelLevels, which WriteColorIndicesAlt does not read.
		EnsureBuffers(false);
		int paddedWidth = Format2.PadToBlock(Width2);
		int paddedHeight = Format2.PadToBlock(Height2);
		ColorBuffer source;
		if (paddedWidth > Width2 || paddedHeight > Height2)
		{
			// Crops the level, resizes the canvas to the padded size with the bottom-right texel
			// as the extra argument, and then encodes from the origin.
			source = (ColorBuffer)buffer.Crop(left, top, Width2, Height2);
			source = source.ResizeCanvas(paddedWidth, paddedHeight, source.GetPixel(Width2 - 1, Height2 - 1));
			left = (top = 0);
		}
		else
		{
			source = buffer;
		}
		for (int i = 0; i < Height2; i += 4)
		{
			for (int j = 0; j < Width2; j += 4)
			{
				FitEndpoints(source, left + j, top + i);
				WriteAlphaBlock();
				WriteColorIndicesAlt();
			}
		}
		Data.Rewind();
	}

	internal DxtAlphaTileWriter(int width, int height, [Borrowed] SampleLevel parent)
		: base(width, height, PixelFormat.Dxt5, parent)
	{
	}
}
internal sealed class DxtAlphaOnlyTileWriter : BlockCompressorBase
{
	/// <summary>
	/// Bytes 0 and 1 come from one-byte streams and bytes 2..7 from the row stream with no word
	/// part, matching EncodeLevel.
	/// </summary>
	protected override void WriteLevel(ByteBuffer source, int column, int row, int width, int height, ByteBuffer scratch)
	{
		StoreTile(8, 0, source, column, row, width, height, scratch);
		StoreTile(8, 1, source, column, row, width, height, scratch);
		StoreTileRows(8, -1, 2, source, column, row, width, height, scratch);
	}

	protected override int EncodeLevel(ByteBuffer target, int column, int row, int width, int height, ByteBuffer scratch)
	{
		int offset = ReadTile(8, 0, target, column, row, width, height, scratch);
		offset = ReadTile(8, 1, target, column, row, width, height, scratch, offset);
		return ReadTileRows(8, -1, 2, target, column, row, width, height, scratch, offset);
	}

	protected override ByteBuffer CreateScratch()
	{
		// The row stream carries 6 bytes per block.
		return ByteBuffer.Allocate(PaddedWidth2 * PaddedHeight2 * 6 / 16);
	}

	protected override void WriteTexels(ColorBuffer buffer, int left, int top)
	{
		AllocateBuffers(true, false);
		long[] samples = ((SampleBuffer<long>)buffer).Samples;
		for (int i = 0; i < Height2; i += 4)
		{
			for (int j = 0; j < Width2; j += 4)
			{
				long alphaIndices = ReadAlphaIndices(0);
				for (int k = 0; k < 4; k++)
				{
					int pixelRow = top + i + k;
					if (pixelRow >= buffer.Height4)
					{
						break;
					}
					int offset = buffer.Offset(left + j, pixelRow);
					int count = MathUtil.Min(4, buffer.Width4 - left - j);
					for (int l = count; l > 0; l--)
					{
						// The level goes to bits 32..47, the lane ReadTexels reads with
						// LoadAlphaChannel(..., 2). The constant sets bits 48..63.
						samples[offset] = -281474976710656L | ((long)PixelLevels[alphaIndices & 7] << 32);
						alphaIndices >>= 3;
						offset++;
					}
					alphaIndices >>= 3 * (4 - count);
				}
			}
		}
		Data.Rewind();
	}

	protected override void ReadTexels(ColorBuffer buffer, int left, int top)
	{
		// Only PixelLevels is needed, since LoadAlphaChannel and WriteAlphaBlock use no color
		// arrays.
		EnsureBuffers(true);
		int paddedWidth = Format2.PadToBlock(Width2);
		int paddedHeight = Format2.PadToBlock(Height2);
		ColorBuffer source;
		if (paddedWidth > Width2 || paddedHeight > Height2)
		{
			source = (ColorBuffer)buffer.Crop(left, top, Width2, Height2);
			source = source.ResizeCanvas(paddedWidth, paddedHeight, source.GetPixel(Width2 - 1, Height2 - 1));
			left = (top = 0);
		}
		else
		{
			source = buffer;
		}
		for (int i = 0; i < Height2; i += 4)
		{
			for (int j = 0; j < Width2; j += 4)
			{
				LoadAlphaChannel(source, left + j, top + i, 2);
				WriteAlphaBlock();
			}
		}
		Data.Rewind();
	}

	internal DxtAlphaOnlyTileWriter(int width, int height, [Borrowed] SampleLevel parent)
		: base(width, height, PixelFormat.Bc4, parent)
	{
	}
}
