/// <summary>
/// Array and binary codec for Vector3; binary layout is X, Y, Z as doubles.
/// </summary>
internal sealed class DoubleVector3Serializer : SerializerBase<Vector3>, ISerializer<Vector3>, IDeserializer<Vector3>, Codec<Vector3>
{
	public Vector3 Read(ArrayReader a, Vector3 or = default)
	{
		// Fewer than three elements or no reader yields the fallback.
		if (a == null || !a.GuardCount(3)) 
			return or;
		var x = a.Get(0).OptDouble(MathUtil.InvalidDouble);
		var y = a.Get(1).OptDouble(MathUtil.InvalidDouble);
		var z = a.Get(2).OptDouble(MathUtil.InvalidDouble);
		var t = new Vector3(x, y, z);
		// One invalid component rejects the whole vector in favour of the fallback.
		return t.IsInvalid ? or : t;
	}

	public ArrayBuilder Baked(Vector3 a) => new ArrayBuilder().Append(a.X).Append(a.Y).Append(a.Z);

	public override Vector3 ReadBinary(BinaryStream2 a) => new Vector3(a.ReadDouble(), a.ReadDouble(), a.ReadDouble());

	public override void WriteBinary(BinaryStream2 a, Vector3 b)
	{
		a.WriteDouble(b.X);
		a.WriteDouble(b.Y);
		a.WriteDouble(b.Z);
	}

	protected override Vector3 Add(Vector3 a, Vector3 b) => a.Add(b);

	/// <summary>
	/// Operands are reversed: the result is b minus a.
	/// </summary>
	protected override Vector3 Subtract(Vector3 a, Vector3 b) => b.Subtract(a);
}
