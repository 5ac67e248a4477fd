/// <summary>
/// Array and binary codec for DoubleVector4; binary layout is X, Y, Z, W as doubles, 32 bytes.
/// </summary>
internal sealed class DoubleVector4Serializer : SerializerBase<DoubleVector4>, ISerializer<DoubleVector4>, IDeserializer<DoubleVector4>, Codec<DoubleVector4>
{
	public DoubleVector4 Read(ArrayReader a, DoubleVector4 or = default)
	{
		// Fewer than four elements or no reader yields the fallback.
		if (a == null || !a.GuardCount(4)) 
			return or;
		var x = a.Get(0).OptDouble(MathUtil.InvalidDouble);
		var y = a.Get(1).OptDouble(MathUtil.InvalidDouble);
		var z = a.Get(2).OptDouble(MathUtil.InvalidDouble);
		var w = a.Get(3).OptDouble(MathUtil.InvalidDouble);
		var n = new DoubleVector4(x, y, z, w);
		// One invalid component rejects the whole vector, so the fallback is never mixed with read
		// values.
		return n.IsInvalid ? or : n;
	}

	public ArrayBuilder Baked(DoubleVector4 a) => new ArrayBuilder().Append(a.X).Append(a.Y).Append(a.Z).Append(a.W);

	public override DoubleVector4 ReadBinary(BinaryStream2 a) => new DoubleVector4(a.ReadDouble(), a.ReadDouble(), a.ReadDouble(), a.ReadDouble());

	public override void WriteBinary(BinaryStream2 a, DoubleVector4 b)
	{
		a.WriteDouble(b.X);
		a.WriteDouble(b.Y);
		a.WriteDouble(b.Z);
		a.WriteDouble(b.W);
	}

	protected override DoubleVector4 Add(DoubleVector4 a, DoubleVector4 b) => a.Add(b);

	/// <summary>
	/// Operands are reversed: the result is b minus a.
	/// </summary>
	protected override DoubleVector4 Subtract(DoubleVector4 a, DoubleVector4 b) => b.Subtract(a);
}
