/// <summary>
/// Converts Vector32 between a three-element array and three binary singles. Read returns `or` when
/// the reader is null or GuardCount(3) fails. Each element falls back to MathUtil.InvalidFloat, and
/// when IsInvalid flags the assembled vector, the caller's fallback replaces it entirely. Baked and
/// WriteBinary emit X, Y, Z. ReadBinary reads in that order through left-to-right argument
/// evaluation.
/// </summary>
internal sealed class FloatVector3Serializer : SerializerBase<Vector32>, ISerializer<Vector32>, IDeserializer<Vector32>, Codec<Vector32>
{
	public Vector32 Read(ArrayReader reader, Vector32 or = default)
	{
		if (reader == null || !reader.GuardCount(3)) 
			return or;
		var x = reader.Get(0).OptFloat(MathUtil.InvalidFloat);
		var y = reader.Get(1).OptFloat(MathUtil.InvalidFloat);
		var z = reader.Get(2).OptFloat(MathUtil.InvalidFloat);
		var t = new Vector32(x, y, z);
		return t.IsInvalid ? or : t;
	}

	public ArrayBuilder Baked(Vector32 value) => new ArrayBuilder().Append(value.X).Append(value.Y).Append(value.Z);

	public override Vector32 ReadBinary(BinaryStream2 stream) => new Vector32(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());

	public override void WriteBinary(BinaryStream2 stream, Vector32 value)
	{
		stream.WriteSingle(value.X);
		stream.WriteSingle(value.Y);
		stream.WriteSingle(value.Z);
	}

	protected override Vector32 Add(Vector32 a, Vector32 b) => a.Add(b);

	protected override Vector32 Subtract(Vector32 a, Vector32 b) => b.Subtract(a);
}
