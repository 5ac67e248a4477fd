/// <summary>
/// Passes every read straight to the source stream without decoding. Multi-byte reads are forwarded
/// too, so the source's own reads and byte order apply; like the other TIFF streams, it cannot seek
/// and reports zero length.
/// </summary>
internal sealed class TiffPassthroughStream : TiffStreamBase
{
	public override bool CanSeek
	{
		get { return false; }
	}

	public override long Length
	{
		get { return 0; }
	}

	public override int ReadInto(ByteBuffer buffer)
	{
		return Source.ReadInto(buffer);
	}

	public override short ReadInt16()
	{
		return Source.ReadInt16();
	}

	public override int ReadInt32()
	{
		return Source.ReadInt32();
	}

	public override long ReadInt64()
	{
		return Source.ReadInt64();
	}

	public override int ReadByte()
	{
		return Source.ReadByte();
	}

	internal TiffPassthroughStream([Borrowed] BinaryStream stream)
		: base(stream)
	{ }
}
