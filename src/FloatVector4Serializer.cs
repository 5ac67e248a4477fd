/// <summary>
/// Array and binary codec for FloatVector4; binary layout is X, Y, Z, W as singles, 16 bytes.
/// </summary>
internal sealed class FloatVector4Serializer : SerializerBase<FloatVector4>, ISerializer<FloatVector4>, IDeserializer<FloatVector4>, Codec<FloatVector4>
{
	public FloatVector4 Read(ArrayReader a, FloatVector4 or = default)
	{
		// Fewer than four elements or no reader yields the fallback.
		if (a == null || !a.GuardCount(4)) 
			return or;
		var x = a.Get(0).OptFloat(MathUtil.InvalidFloat);
		var y = a.Get(1).OptFloat(MathUtil.InvalidFloat);
		var z = a.Get(2).OptFloat(MathUtil.InvalidFloat);
		var w = a.Get(3).OptFloat(MathUtil.InvalidFloat);
		var n = new FloatVector4(x, y, z, w);
		// One invalid component rejects the whole vector, so the fallback is never mixed with read
		// values.
		return n.IsInvalid ? or : n;
	}

	public ArrayBuilder Baked(FloatVector4 a) => new ArrayBuilder().Append(a.X).Append(a.Y).Append(a.Z).Append(a.W);

	public override FloatVector4 ReadBinary(BinaryStream2 a) => new FloatVector4(a.ReadSingle(), a.ReadSingle(), a.ReadSingle(), a.ReadSingle());

	public override void WriteBinary(BinaryStream2 a, FloatVector4 b)
	{
		a.WriteSingle(b.X);
		a.WriteSingle(b.Y);
		a.WriteSingle(b.Z);
		a.WriteSingle(b.W);
	}

	protected override FloatVector4 Add(FloatVector4 a, FloatVector4 b) => a.Add(b);

	/// <summary>
	/// Operands are reversed: the result is b minus a.
	/// </summary>
	protected override FloatVector4 Subtract(FloatVector4 a, FloatVector4 b) => b.Subtract(a);
}
