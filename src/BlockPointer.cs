/*
 * Locates a stored long in a BlockStorage file and packs such locations into fixed 8-byte fields.
 * ReadValue and WriteValue resolve a relative pointer against storage.origin.
 * BlockPointerSerializer folds the absolute flag into the sign of the stored number.
 */
#pragma warning disable 1591

/// <summary>
/// Refers to an 8-byte little-endian value stored either at a fixed file position or relative to the
/// storage origin.
/// </summary>
[SecondMarker, Inline, Flag]  internal struct BlockPointer
{
	public static BlockPointer FromAbsolute(long offset) {return new BlockPointer(true, offset);}

	[MemberTag]
	public long ReadValue(BlockStorage storage)
	{
		ByteBuffer buffer = ByteBuffer.Allocate(8);
		try {
			if(IsAbsolute)  storage.BaseStream.ReadInto(Offset, buffer, -1, -1);
			else  storage.BaseStream.ReadInto(storage.origin + Offset, buffer, -1, -1);
			return buffer.ReadLong(ByteOrder.LittleEndian);
		} finally {  buffer.Dispose();  }
	}

	public override string ToString()  {return TextBuilder.CreateEncoder("(#:#)").AppendText(IsAbsolute ? "A" : "B").AppendNumber(Offset);}

	[MemberTag]
	public void WriteValue(BlockStorage storage, long value)
	{
		ByteBuffer buffer = ByteBuffer.Allocate(8);
		try {
			buffer.WriteLong(value, ByteOrder.LittleEndian);
			buffer.Flip();
			if(IsAbsolute)  storage.BaseStream.WriteBuffer(Offset, buffer, -1, -1);
			else  storage.BaseStream.WriteBuffer(storage.origin + Offset, buffer, -1, -1);
		} finally {  buffer.Dispose();  }
	}

	internal BlockPointer(bool absolute, long offset)
	{
		IsAbsolute = absolute;
		Offset = offset;
	}

	public static readonly IKeyComparer<BlockPointer> Serializer = new BlockPointerSerializer();
	public readonly bool IsAbsolute;
	public readonly long Offset;
}

internal sealed class BlockPointerSerializer : IKeyComparer<BlockPointer>
{
	public int Size { get {return 8;} }

	public BlockPointer Read(BinaryStream stream)
	{
		long value = stream.ReadInt64();
		// Values below -1 are absolute, and -2 - value undoes the write encoding, so a stored -7
		// reads as absolute offset 5. Any other negative reads as relative -1.
		if(value < -1)  return new BlockPointer(true, -2 - value);
		return new BlockPointer(false, value < 0 ? -1 : value);
	}

	public void Write(BinaryStream stream, BlockPointer pointer)
	{
		// Absolute offsets are stored as -2 - offset, which keeps offsets of 0 or more below -1 (0
		// becomes -2, 5 becomes -7). Every negative relative offset becomes -1.
		if(pointer.IsAbsolute)  stream.WriteInt64(-2 - pointer.Offset);
		else  stream.WriteInt64(pointer.Offset < 0 ? -1 : pointer.Offset);
	}
}
