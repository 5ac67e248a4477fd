/*
 * Occupies one byte per cell in the buffer and carries no data: reading skips those bytes, writing
 * fills them with zeros, and nothing is serialized.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Build.Framework;

internal sealed class ReservedFormat : HeightmapFormat
{
	public static readonly ReadContext ReservedDescriptor = new ComponentFormatOf<ReservedFormat>("HeightmapFormat_Reserved", 62);

	public override int ChannelCount
	{
		get
		{
			return 1;
		}
	}

	public override BufferOptions Kind
	{
		get
		{
			return BufferOptions.None;
		}
	}

	public override void Render(ByteBuffer buffer, HeightmapRegion region, VerticalRange range)
	{
		buffer.Position += region.Width * region.Height;
	}
	public override int ChildCount
	{
		get
		{
			return 1;
		}
	}
	public override ISerializable Decode(int version, BinaryStream2 stream)
	{
		return this;
	}
	public override bool Equals(ISurface other)
	{
		return ((object)other == (object)this) || ((object)other is ReservedFormat);
	}
	public override void RenderReversed(HeightmapRegion region, ByteBuffer buffer, VerticalRange range)
	{
		// Zeros are written eight at a time as longs, then the remainder byte by byte; a 3 by 5
		// region gives one long and seven single bytes.
		int i = region.Width * region.Height;

		while (i >= 8)
		{
			buffer.PutLong(0L);

			i -= 8;
		}

		while (i-- > 0)
		{
			buffer.PutByte(unchecked((sbyte)0));
		}
	}
	public override void Encode(int version, BinaryStream2 stream)
	{
	}
	[Constructor]
	public ReservedFormat() : base(ReservedDescriptor)
	{
	}
}
