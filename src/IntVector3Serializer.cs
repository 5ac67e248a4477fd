/// <summary>
/// Array and binary codec for Edge; binary layout is three 32-bit ints.
/// </summary>
internal sealed class IntVector3Serializer : SerializerBase<Edge>, ISerializer<Edge>, IDeserializer<Edge>, Codec<Edge>
{
	public Edge Read(ArrayReader a, Edge or = default)
	{
		if (a == null || !a.GuardCount(3)) 
			return or;
		// Unreadable elements take the fallback's matching component, so a partial result is
		// possible.
		var x = a.Get(0).OptInt(or.X);
		var y = a.Get(1).OptInt(or.Y);
		var z = a.Get(2).OptInt(or.Z);
		return new Edge(x, y, z);
	}

	public ArrayBuilder Baked(Edge a) => new ArrayBuilder().Append(a.X).Append(a.Y).Append(a.Z);

	public override Edge ReadBinary(BinaryStream2 a) => new Edge(a.ReadInt32(), a.ReadInt32(), a.ReadInt32());

	public override void WriteBinary(BinaryStream2 a, Edge b)
	{
		a.WriteInt32(b.X);
		a.WriteInt32(b.Y);
		a.WriteInt32(b.Z);
	}

	protected override Edge Add(Edge a, Edge b) => a.Add(b);

	/// <summary>
	/// Operands are reversed: the result is b minus a.
	/// </summary>
	protected override Edge Subtract(Edge a, Edge b) => b.Subtract(a);
}
