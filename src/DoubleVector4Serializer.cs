/// <summary>
/// Converts DoubleVector4 between a four-element array and four binary doubles written in X, Y, Z,
/// W order. Read returns `or` unchanged if the reader is null or GuardCount(4) fails. Otherwise
/// each element is read with OptDouble, which falls back to MathUtil.InvalidDouble. If IsInvalid
/// flags the result, for example when element 2 is not a number, the caller's fallback is returned
/// whole. ReadBinary depends on left-to-right argument evaluation to keep the component order.
/// </summary>
internal sealed class DoubleVector4Serializer : SerializerBase<DoubleVector4>, ISerializer<DoubleVector4>, IDeserializer<DoubleVector4>, Codec<DoubleVector4>
{
	public DoubleVector4 Read(ArrayReader reader, DoubleVector4 or = default)
	{
		if (reader == null || !reader.GuardCount(4)) 
			return or;
		var x = reader.Get(0).OptDouble(MathUtil.InvalidDouble);
		var y = reader.Get(1).OptDouble(MathUtil.InvalidDouble);
		var z = reader.Get(2).OptDouble(MathUtil.InvalidDouble);
		var w = reader.Get(3).OptDouble(MathUtil.InvalidDouble);
		var n = new DoubleVector4(x, y, z, w);
		return n.IsInvalid ? or : n;
	}

	public ArrayBuilder Baked(DoubleVector4 value) => new ArrayBuilder().Append(value.X).Append(value.Y).Append(value.Z).Append(value.W);

	public override DoubleVector4 ReadBinary(BinaryStream2 stream) => new DoubleVector4(stream.ReadDouble(), stream.ReadDouble(), stream.ReadDouble(), stream.ReadDouble());

	public override void WriteBinary(BinaryStream2 stream, DoubleVector4 value)
	{
		stream.WriteDouble(value.X);
		stream.WriteDouble(value.Y);
		stream.WriteDouble(value.Z);
		stream.WriteDouble(value.W);
	}

	protected override DoubleVector4 Add(DoubleVector4 a, DoubleVector4 b) => a.Add(b);

	protected override DoubleVector4 Subtract(DoubleVector4 a, DoubleVector4 b) => b.Subtract(a);
}
