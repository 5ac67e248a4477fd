/// <summary>
/// Converts Vector3 between a three-element array and three binary doubles. Read gives back `or`
/// when the reader is null or GuardCount(3) fails. Each unreadable element becomes
/// MathUtil.InvalidDouble, and if IsInvalid flags the built vector, the whole fallback is returned
/// rather than a partly filled vector. Baked and WriteBinary both emit X, Y, Z. ReadBinary reads in
/// that same order because C# evaluates arguments left to right.
/// </summary>
internal sealed class DoubleVector3Serializer : SerializerBase<Vector3>, ISerializer<Vector3>, IDeserializer<Vector3>, Codec<Vector3>
{
	public Vector3 Read(ArrayReader reader, Vector3 or = default)
	{
		if (reader == null || !reader.GuardCount(3)) 
			return or;
		var x = reader.Get(0).OptDouble(MathUtil.InvalidDouble);
		var y = reader.Get(1).OptDouble(MathUtil.InvalidDouble);
		var z = reader.Get(2).OptDouble(MathUtil.InvalidDouble);
		var t = new Vector3(x, y, z);
		return t.IsInvalid ? or : t;
	}

	public ArrayBuilder Baked(Vector3 value) => new ArrayBuilder().Append(value.X).Append(value.Y).Append(value.Z);

	public override Vector3 ReadBinary(BinaryStream2 stream) => new Vector3(stream.ReadDouble(), stream.ReadDouble(), stream.ReadDouble());

	public override void WriteBinary(BinaryStream2 stream, Vector3 value)
	{
		stream.WriteDouble(value.X);
		stream.WriteDouble(value.Y);
		stream.WriteDouble(value.Z);
	}

	protected override Vector3 Add(Vector3 a, Vector3 b) => a.Add(b);

	protected override Vector3 Subtract(Vector3 a, Vector3 b) => b.Subtract(a);
}
