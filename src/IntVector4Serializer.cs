/// <summary>
/// Array and binary codec for IntVector4; binary layout is four 32-bit ints.
/// </summary>
internal sealed class IntVector4Serializer : SerializerBase<IntVector4>, ISerializer<IntVector4>, IDeserializer<IntVector4>, Codec<IntVector4>
{
	public IntVector4 Read(ArrayReader reader, IntVector4 fallback = default)
	{
		if (reader == null || !reader.GuardCount(4))
			return fallback;
		var x = reader.Get(0).OptInt(fallback.X);
		var y = reader.Get(1).OptInt(fallback.Y);
		var z = reader.Get(2).OptInt(fallback.Z);
		var w = reader.Get(3).OptInt(fallback.W);
		return new IntVector4(x, y, z, w);
	}

	public ArrayBuilder Baked(IntVector4 value) => new ArrayBuilder().Append(value.X).Append(value.Y).Append(value.Z).Append(value.W);

	public override IntVector4 ReadBinary(BinaryStream2 stream) => new IntVector4(stream.ReadInt32(), stream.ReadInt32(), stream.ReadInt32(), stream.ReadInt32());

	public override void WriteBinary(BinaryStream2 stream, IntVector4 value)
	{
		stream.WriteInt32(value.X);
		stream.WriteInt32(value.Y);
		stream.WriteInt32(value.Z);
		stream.WriteInt32(value.W);
	}

	protected override IntVector4 Add(IntVector4 a, IntVector4 b) => a.Add(b);

	protected override IntVector4 Subtract(IntVector4 a, IntVector4 b) => b.Subtract(a);
}
