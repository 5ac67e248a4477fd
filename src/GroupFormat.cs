/*
 * Treats an ordered list of surface formats as one format: rendering and reverse rendering run
 * each part in turn on the same buffer, so each part starts where the previous one left the buffer
 * position. Channel count and kind are cached from the parts by UpdateLayout, which runs whenever
 * the list is set, by the constructor or by Decode.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Build.Framework;

internal sealed class GroupFormat : HeightmapFormat
{
	private int channelCount			= 0;
	private ISurface[] formats			= null;
	private BufferOptions kind			= BufferOptions.None;

	public static readonly ReadContext GroupDescriptor = new ComponentFormatOf<GroupFormat>("HeightmapFormat_Group", 60);

	public override int ChannelCount
	{
		get
		{
			return channelCount;
		}
	}

	public override BufferOptions Kind
	{
		get
		{
			return kind;
		}
	}

	public override void Visit(IMatchTest<ISurface> visitor)
	{
		foreach (ISurface format in formats)
		{
			format.Visit(visitor);
		}
	}

	public override void Render(ByteBuffer buffer, HeightmapRegion region, VerticalRange range)
	{
		foreach (ISurface format in formats)
		{
			format.Render(buffer, region, range);
		}
	}

	/// <summary>
	/// Only the part list is serialized; the cached layout is recomputed rather than read.
	/// </summary>
	public override ISerializable Decode(int version, BinaryStream2 stream)
	{
		formats = ArrayCodec<ISurface>.ReadArray(stream);

		UpdateLayout();

		return this;
	}

	public override bool Equals(ISurface other)
	{
		if (((object)other) == ((object)this)) return true;

		GroupFormat group = ((object)other) as GroupFormat;

		if (((object)group) == null) return false;

		// Groups are equal when their parts are equal pairwise, in the same order.
		return EqualityHelper<ISurface>.SequenceEqual(formats, group.formats);
	}

	public override void RenderReversed(HeightmapRegion region, ByteBuffer buffer, VerticalRange range)
	{
		foreach (ISurface format in formats)
		{
			format.RenderReversed(region, buffer, range);
		}
	}

	public override void Encode(int version, BinaryStream2 stream)
	{
		ArrayCodec<ISurface>.WriteArray(stream, formats);
	}

	[Constructor]
	public GroupFormat() : base(GroupDescriptor)
	{
	}

	internal GroupFormat(ISurface[] parts) : base(GroupDescriptor)
	{
		formats = parts;

		UpdateLayout();
	}

	private void UpdateLayout()
	{
		channelCount = 0;

		kind = BufferOptions.None;

		// Example: a two-plane part and a one-plane part give a channel count of 3, and the kind
		// is the union of their option flags.
		foreach (var format in formats)
		{
			channelCount += format.Size;

			kind |= format.Options;
		}
	}
}
