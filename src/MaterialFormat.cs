/*
 * Reads and writes the region's packed 64-bit sample grid from the buffer's current position, then
 * moves the position past all eight planes; any two MaterialFormat instances compare equal.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Build.Framework;

/// <summary>
/// Eight byte planes of Width by Height bytes each, joined into one 64-bit sample per cell, with
/// plane p giving bits 8p to 8p+7.
/// </summary>
internal sealed class MaterialFormat : HeightmapFormat
{
	public static readonly ReadContext MaterialDescriptor = new ComponentFormatOf<MaterialFormat>("HeightmapFormat_Material", 61);

	[Singleton]
	internal static readonly MaterialFormat Instance = new MaterialFormat();

	public override int ChannelCount
	{
		get
		{
			return 8;
		}
	}

	public override BufferOptions Kind
	{
		get
		{
			return BufferOptions.Material;
		}
	}

	public override void Render(ByteBuffer buffer, HeightmapRegion region, VerticalRange range)
	{
		int i = buffer.Position;
		int j = region.Width;
		int k = region.Height;
		// l is the size of one plane, so a cell's byte in plane p sits p*l bytes after its plane-0
		// byte. For a 4 by 2 region l is 8, and a cell whose plane-0 byte is at P reads P, P+8, up
		// to P+56.
		int l = j * k;
		long[] samples = region.PackedGrid.Samples;

		for (int m = 0; m < k; m++)
		{
			int offset = region.Offset(m);

			for (int n = 0; n < j; n++)
			{
				int index = i;

				// Masking each byte with 0xFF before shifting stops a negative byte from
				// sign-extending into the higher bits of the sample.
				long packed = ((long)buffer.GetByteAt(i++)) & 0xFF;
				packed |= ((long)buffer.GetByteAt(index += l) & 0xFF) << 8;
				packed |= ((long)buffer.GetByteAt(index += l) & 0xFF) << 16;
				packed |= ((long)buffer.GetByteAt(index += l) & 0xFF) << 24;
				packed |= ((long)buffer.GetByteAt(index += l) & 0xFF) << 32;
				packed |= ((long)buffer.GetByteAt(index += l) & 0xFF) << 40;
				packed |= ((long)buffer.GetByteAt(index += l) & 0xFF) << 48;
				packed |= ((long)buffer.GetByteAt(index += l) & 0xFF) << 56;

				samples[offset++] = packed;
			}
		}

		// After the loops i has passed only plane 0, so the seven remaining planes are skipped
		// here and the position ends 8*l bytes after the start.
		buffer.Position = i + l * 7;
	}
	public override bool Equals(ISurface other)
	{
		return ((object)other) is MaterialFormat;
	}
	public override void RenderReversed(HeightmapRegion region, ByteBuffer buffer, VerticalRange range)
	{
		int i = buffer.Position;
		int j = region.Width;
		int k = region.Height;
		int l = j * k;
		long[] samples = region.PackedGrid.Samples;

		for (int m = 0; m < k; m++)
		{
			int offset = region.Offset(m);

			for (int n = 0; n < j; n++)
			{
				int index = i;

				long packed = samples[offset++];

				// Each cast keeps only the low eight bits of the shifted sample.
				buffer.SetByteAt(i++, ((sbyte)packed));
				buffer.SetByteAt(index += l, ((sbyte)(packed >> 8)));
				buffer.SetByteAt(index += l, ((sbyte)(packed >> 16)));
				buffer.SetByteAt(index += l, ((sbyte)(packed >> 24)));
				buffer.SetByteAt(index += l, ((sbyte)(packed >> 32)));
				buffer.SetByteAt(index += l, ((sbyte)(packed >> 40)));
				buffer.SetByteAt(index += l, ((sbyte)(packed >> 48)));
				buffer.SetByteAt(index + l, ((sbyte)(packed >> 56)));
			}
		}

		buffer.Position = i + l * 7;
	}
	[Constructor]
	public MaterialFormat() : base(MaterialDescriptor)
	{
	}
}
