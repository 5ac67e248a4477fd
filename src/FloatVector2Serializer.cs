/// <summary>
/// Array and binary codec for Vector2f; binary layout is X then Y as singles.
/// </summary>
internal sealed class FloatVector2Serializer : SerializerBase<Vector2f>, ISerializer<Vector2f>, IDeserializer<Vector2f>, Codec<Vector2f>
{
	public Vector2f Read(ArrayReader a, Vector2f or = default)
	{
		// A missing reader or one without two elements yields the fallback.
		if (a == null || !a.GuardCount(2)) 
			return or;
		var x = a.Get(0).OptFloat(MathUtil.InvalidFloat);
		var y = a.Get(1).OptFloat(MathUtil.InvalidFloat);
		var t = new Vector2f(x, y);
		// Any unreadable element becomes the invalid marker and the fallback is returned whole.
		return t.IsInvalid ? or : t;
	}

	public ArrayBuilder Baked(Vector2f a) => new ArrayBuilder().Append(a.X).Append(a.Y);

	public override Vector2f ReadBinary(BinaryStream2 a) => new Vector2f(a.ReadSingle(), a.ReadSingle());

	public override void WriteBinary(BinaryStream2 a, Vector2f b)
	{
		a.WriteSingle(b.X);
		a.WriteSingle(b.Y);
	}

	protected override Vector2f Add(Vector2f a, Vector2f b) => a.Add(b);

	/// <summary>
	/// Operands are passed reversed, so the result is b minus a.
	/// </summary>
	protected override Vector2f Subtract(Vector2f a, Vector2f b) => b.Subtract(a);
}
