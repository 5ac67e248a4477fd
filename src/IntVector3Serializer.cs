/// <summary>
/// Converts Edge between a three-element array and three binary Int32 values in X, Y, Z order. Read
/// has no whole-vector check: each unreadable element takes the matching component of `or`. A null
/// reader or a failed GuardCount(3) returns `or` itself. ReadBinary matches WriteBinary through
/// left-to-right argument evaluation.
/// </summary>
internal sealed class IntVector3Serializer : SerializerBase<Edge>, ISerializer<Edge>, IDeserializer<Edge>, Codec<Edge>
{
	public Edge Read(ArrayReader reader, Edge or = default)
	{
		if (reader == null || !reader.GuardCount(3)) 
			return or;
		var x = reader.Get(0).OptInt(or.X);
		var y = reader.Get(1).OptInt(or.Y);
		var z = reader.Get(2).OptInt(or.Z);
		return new Edge(x, y, z);
	}

	public ArrayBuilder Baked(Edge value) => new ArrayBuilder().Append(value.X).Append(value.Y).Append(value.Z);

	public override Edge ReadBinary(BinaryStream2 stream) => new Edge(stream.ReadInt32(), stream.ReadInt32(), stream.ReadInt32());

	public override void WriteBinary(BinaryStream2 stream, Edge value)
	{
		stream.WriteInt32(value.X);
		stream.WriteInt32(value.Y);
		stream.WriteInt32(value.Z);
	}

	protected override Edge Add(Edge a, Edge b) => a.Add(b);

	protected override Edge Subtract(Edge a, Edge b) => b.Subtract(a);
}
