/// <summary>
/// Converts between ColorBuffer samples and uncompressed packed formats in Data. Each pass walks
/// Height2 rows of Width2 texels and rewinds Data at the end. WriteTexels decodes from Data into
/// the buffer and ReadTexels encodes back, with PackedColor doing each texel's conversion.
/// </summary>
internal sealed class Rg88Codec : Packed16Level
{
	protected override void WriteTexels(ColorBuffer buffer, int left, int top)
	{
		long[] samples = ((SampleBuffer<long>)buffer).Samples;
		for (int i = 0; i < Height2; i++)
		{
			int offset = buffer.Offset(left, top + i);
			for (int j = 0; j < Width2; j++)
			{
				short value = Data.ReadInt16();
				// The low byte fills the first three FromBytes arguments and the high byte the
				// fourth. Masking after the shift removes sign bits from a negative short.
				// Example: 16576 gives level 192 and fourth value 64.
				int level = value & 0xFF;
				samples[offset] = PackedColor.FromBytes(level, level, level, (value >> 8) & 0xFF);
				offset++;
			}
		}
		Data.Rewind();
	}

	protected override void ReadTexels(ColorBuffer buffer, int left, int top)
	{
		long[] samples = ((SampleBuffer<long>)buffer).Samples;
		for (int i = 0; i < Height2; i++)
		{
			int offset = buffer.Offset(left, top + i);
			for (int j = 0; j < Width2; j++)
			{
				// Encodes the same layout: GetAlpha8 in the high byte and ToLuma8 in the low byte.
				Data.PutShort((short)((PackedColor.GetAlpha8(samples[offset]) << 8) | PackedColor.ToLuma8(samples[offset])));
				offset++;
			}
		}
		Data.Rewind();
	}

	internal Rg88Codec(int width, int height, [Borrowed] SampleLevel parent)
		: base(width, height, PixelFormat.Rg88, parent, 8, 8, 0, 0)
	{
	}
}
internal sealed class Rgba8888Codec : Packed32Level
{
	protected override void WriteTexels(ColorBuffer buffer, int left, int top)
	{
		long[] samples = ((SampleBuffer<long>)buffer).Samples;
		for (int i = 0; i < Height2; i++)
		{
			int offset = buffer.Offset(left, top + i);
			for (int j = 0; j < Width2; j++)
			{
				// flag reaches PackedColor on both decode and encode, so the two directions use
				// the same conversion.
				samples[offset] = PackedColor.FromArgb8888(Data.ReadInt32(), flag);
				offset++;
			}
		}
		Data.Rewind();
	}

	protected override void ReadTexels(ColorBuffer buffer, int left, int top)
	{
		long[] samples = ((SampleBuffer<long>)buffer).Samples;
		for (int i = 0; i < Height2; i++)
		{
			int offset = buffer.Offset(left, top + i);
			for (int j = 0; j < Width2; j++)
			{
				Data.PutInt32(PackedColor.ToArgb8888(samples[offset++], flag));
			}
		}
		Data.Rewind();
	}

	internal Rgba8888Codec(int width, int height, [Borrowed] SampleLevel parent)
		: base(width, height, PixelFormat.Rgba8888, parent, 8, 8, 8, 8, 0, 0, 0, 0)
	{
	}
}
internal sealed class Rgb565Codec : Packed16Level
{
	protected override void WriteTexels(ColorBuffer buffer, int left, int top)
	{
		long[] samples = ((SampleBuffer<long>)buffer).Samples;
		for (int i = 0; i < Height2; i++)
		{
			int offset = buffer.Offset(left, top + i);
			for (int j = 0; j < Width2; j++)
			{
				samples[offset] = PackedColor.FromBgr565Opaque(Data.ReadInt16(), flag);
				offset++;
			}
		}
		Data.Rewind();
	}

	protected override void ReadTexels(ColorBuffer buffer, int left, int top)
	{
		long[] samples = ((SampleBuffer<long>)buffer).Samples;
		for (int i = 0; i < Height2; i++)
		{
			int offset = buffer.Offset(left, top + i);
			for (int j = 0; j < Width2; j++)
			{
				Data.PutShort((short)PackedColor.ToBgr565(samples[offset++], flag));
			}
		}
		Data.Rewind();
	}

	internal Rgb565Codec(int width, int height, [Borrowed] SampleLevel parent)
		: base(width, height, PixelFormat.Rgb565, parent, 5, 6, 5, 0)
	{
	}
}
