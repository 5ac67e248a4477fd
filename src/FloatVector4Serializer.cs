/// <summary>
/// Converts FloatVector4 between a four-element array and four binary singles in X, Y, Z, W order.
/// Read returns `or` for a null reader or a failed GuardCount(4). Each element is read with
/// OptFloat, which falls back to MathUtil.InvalidFloat. If IsInvalid then flags the result, the
/// fallback is returned whole instead of a partly read vector. ReadBinary relies on left-to-right
/// argument evaluation to match WriteBinary.
/// </summary>
internal sealed class FloatVector4Serializer : SerializerBase<FloatVector4>, ISerializer<FloatVector4>, IDeserializer<FloatVector4>, Codec<FloatVector4>
{
	public FloatVector4 Read(ArrayReader reader, FloatVector4 or = default)
	{
		if (reader == null || !reader.GuardCount(4)) 
			return or;
		var x = reader.Get(0).OptFloat(MathUtil.InvalidFloat);
		var y = reader.Get(1).OptFloat(MathUtil.InvalidFloat);
		var z = reader.Get(2).OptFloat(MathUtil.InvalidFloat);
		var w = reader.Get(3).OptFloat(MathUtil.InvalidFloat);
		var n = new FloatVector4(x, y, z, w);
		return n.IsInvalid ? or : n;
	}

	public ArrayBuilder Baked(FloatVector4 value) => new ArrayBuilder().Append(value.X).Append(value.Y).Append(value.Z).Append(value.W);

	public override FloatVector4 ReadBinary(BinaryStream2 stream) => new FloatVector4(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());

	public override void WriteBinary(BinaryStream2 stream, FloatVector4 value)
	{
		stream.WriteSingle(value.X);
		stream.WriteSingle(value.Y);
		stream.WriteSingle(value.Z);
		stream.WriteSingle(value.W);
	}

	protected override FloatVector4 Add(FloatVector4 a, FloatVector4 b) => a.Add(b);

	protected override FloatVector4 Subtract(FloatVector4 a, FloatVector4 b) => b.Subtract(a);
}
