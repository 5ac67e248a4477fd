/// <summary>
/// Converts LongVector2 between a two-element array and two binary Int64 values. Read returns `or`
/// for a null reader or a failed GuardCount(2). Otherwise each unreadable element falls back to the
/// matching component of `or`, so a single bad element is replaced rather than rejecting the
/// vector. Both forms use X, Y order.
/// </summary>
internal sealed class LongVector2Serializer : SerializerBase<LongVector2>, ISerializer<LongVector2>, IDeserializer<LongVector2>, Codec<LongVector2>
{
	public LongVector2 Read(ArrayReader reader, LongVector2 or = default)
	{
		if (reader == null || !reader.GuardCount(2)) 
			return or;
		var x = reader.Get(0).OptLong(or.X);
		var y = reader.Get(1).OptLong(or.Y);
		return new LongVector2(x, y);
	}

	public ArrayBuilder Baked(LongVector2 value) => new ArrayBuilder().Append(value.X).Append(value.Y);

	public override LongVector2 ReadBinary(BinaryStream2 stream) => new LongVector2(stream.ReadInt64(), stream.ReadInt64());

	public override void WriteBinary(BinaryStream2 stream, LongVector2 value)
	{
		stream.WriteInt64(value.X);
		stream.WriteInt64(value.Y);
	}

	protected override LongVector2 Add(LongVector2 a, LongVector2 b) => a.Add(b);

	protected override LongVector2 Subtract(LongVector2 a, LongVector2 b) => b.Subtract(a);
}
