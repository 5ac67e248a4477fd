/// <summary>
/// Converts Size2 between a two-element array and two binary Int32 values. Unlike the
/// floating-point readers, Read falls back per component: with or=(5,7) and an unreadable second
/// element, the result is (x,7). A null reader or a failed GuardCount(2) returns `or` unchanged.
/// </summary>
internal sealed class IntVector2Serializer : SerializerBase<Size2>, ISerializer<Size2>, IDeserializer<Size2>, Codec<Size2>
{
	public Size2 Read(ArrayReader reader, Size2 or = default)
	{
		if (reader == null || !reader.GuardCount(2)) 
			return or;
		var x = reader.Get(0).OptInt(or.X);
		var y = reader.Get(1).OptInt(or.Y);
		return new Size2(x, y);
	}

	public ArrayBuilder Baked(Size2 value) => new ArrayBuilder().Append(value.X).Append(value.Y);

	public override Size2 ReadBinary(BinaryStream2 stream) => new Size2(stream.ReadInt32(), stream.ReadInt32());

	public override void WriteBinary(BinaryStream2 stream, Size2 value)
	{
		stream.WriteInt32(value.X);
		stream.WriteInt32(value.Y);
	}

	protected override Size2 Add(Size2 a, Size2 b) => a.Add(b);

	protected override Size2 Subtract(Size2 a, Size2 b) => b.Subtract(a);
}
