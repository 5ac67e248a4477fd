/// <summary>
/// Array and binary codec for Vector32; binary layout is X, Y, Z as singles.
/// </summary>
internal sealed class FloatVector3Serializer : SerializerBase<Vector32>, ISerializer<Vector32>, IDeserializer<Vector32>, Codec<Vector32>
{
	public Vector32 Read(ArrayReader a, Vector32 or = default)
	{
		// Fewer than three elements or no reader yields the fallback.
		if (a == null || !a.GuardCount(3)) 
			return or;
		var x = a.Get(0).OptFloat(MathUtil.InvalidFloat);
		var y = a.Get(1).OptFloat(MathUtil.InvalidFloat);
		var z = a.Get(2).OptFloat(MathUtil.InvalidFloat);
		var t = new Vector32(x, y, z);
		// One invalid component rejects the whole vector in favour of the fallback.
		return t.IsInvalid ? or : t;
	}

	public ArrayBuilder Baked(Vector32 a) => new ArrayBuilder().Append(a.X).Append(a.Y).Append(a.Z);

	public override Vector32 ReadBinary(BinaryStream2 a) => new Vector32(a.ReadSingle(), a.ReadSingle(), a.ReadSingle());

	public override void WriteBinary(BinaryStream2 a, Vector32 b)
	{
		a.WriteSingle(b.X);
		a.WriteSingle(b.Y);
		a.WriteSingle(b.Z);
	}

	protected override Vector32 Add(Vector32 a, Vector32 b) => a.Add(b);

	/// <summary>
	/// Operands are reversed: the result is b minus a.
	/// </summary>
	protected override Vector32 Subtract(Vector32 a, Vector32 b) => b.Subtract(a);
}
