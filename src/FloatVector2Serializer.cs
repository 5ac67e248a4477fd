/// <summary>
/// Converts Vector2f between a two-element array and two binary singles. Read returns `or` for a
/// null reader or a failed GuardCount(2). Unreadable elements become MathUtil.InvalidFloat, and if
/// IsInvalid then flags the vector, the whole fallback is used. Baked, WriteBinary and ReadBinary
/// all use X, Y order.
/// </summary>
internal sealed class FloatVector2Serializer : SerializerBase<Vector2f>, ISerializer<Vector2f>, IDeserializer<Vector2f>, Codec<Vector2f>
{
	public Vector2f Read(ArrayReader reader, Vector2f or = default)
	{
		if (reader == null || !reader.GuardCount(2)) 
			return or;
		var x = reader.Get(0).OptFloat(MathUtil.InvalidFloat);
		var y = reader.Get(1).OptFloat(MathUtil.InvalidFloat);
		var t = new Vector2f(x, y);
		return t.IsInvalid ? or : t;
	}

	public ArrayBuilder Baked(Vector2f value) => new ArrayBuilder().Append(value.X).Append(value.Y);

	public override Vector2f ReadBinary(BinaryStream2 stream) => new Vector2f(stream.ReadSingle(), stream.ReadSingle());

	public override void WriteBinary(BinaryStream2 stream, Vector2f value)
	{
		stream.WriteSingle(value.X);
		stream.WriteSingle(value.Y);
	}

	protected override Vector2f Add(Vector2f a, Vector2f b) => a.Add(b);

	protected override Vector2f Subtract(Vector2f a, Vector2f b) => b.Subtract(a);
}
