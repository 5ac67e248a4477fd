/// <summary>
/// Array and binary codec for IntVector4; binary layout is four 32-bit ints.
/// </summary>
internal sealed class IntVector4Serializer : SerializerBase<IntVector4>, ISerializer<IntVector4>, IDeserializer<IntVector4>, Codec<IntVector4>
{
	public IntVector4 Read(ArrayReader a, IntVector4 or = default)
	{
		if (a == null || !a.GuardCount(4))
			return or;
		var x = a.Get(0).OptInt(or.X);
		var y = a.Get(1).OptInt(or.Y);
		var z = a.Get(2).OptInt(or.Z);
		var w = a.Get(3).OptInt(or.W);
		return new IntVector4(x, y, z, w);
	}

	public ArrayBuilder Baked(IntVector4 a) => new ArrayBuilder().Append(a.X).Append(a.Y).Append(a.Z).Append(a.W);

	public override IntVector4 ReadBinary(BinaryStream2 a) => new IntVector4(a.ReadInt32(), a.ReadInt32(), a.ReadInt32(), a.ReadInt32());

	public override void WriteBinary(BinaryStream2 a, IntVector4 b)
	{
		a.WriteInt32(b.X);
		a.WriteInt32(b.Y);
		a.WriteInt32(b.Z);
		a.WriteInt32(b.W);
	}

	protected override IntVector4 Add(IntVector4 a, IntVector4 b) => a.Add(b);

	protected override IntVector4 Subtract(IntVector4 a, IntVector4 b) => b.Subtract(a);
}
