/// <summary>
/// Array and binary codec for Point2; binary layout is X then Y as doubles.
/// </summary>
internal sealed class DoubleVector2Serializer : SerializerBase<Point2>, ISerializer<Point2>, IDeserializer<Point2>, Codec<Point2>
{
	public Point2 Read(ArrayReader a, Point2 or = default)
	{
		// A missing reader or one without two elements yields the fallback.
		if (a == null || !a.GuardCount(2)) 
			return or;
		var x = a.Get(0).OptDouble(MathUtil.InvalidDouble);
		var y = a.Get(1).OptDouble(MathUtil.InvalidDouble);
		var t = new Point2(x, y);
		// Any element that is absent or not a number becomes the invalid marker, which rejects the
		// whole vector.
		return t.IsInvalid ? or : t;
	}

	public ArrayBuilder Baked(Point2 a) => new ArrayBuilder().Append(a.X).Append(a.Y);

	public override Point2 ReadBinary(BinaryStream2 a) => new Point2(a.ReadDouble(), a.ReadDouble());

	public override void WriteBinary(BinaryStream2 a, Point2 b)
	{
		a.WriteDouble(b.X);
		a.WriteDouble(b.Y);
	}

	protected override Point2 Add(Point2 a, Point2 b) => a.Add(b);

	/// <summary>
	/// Operands are passed reversed, so the result is b minus a.
	/// </summary>
	protected override Point2 Subtract(Point2 a, Point2 b) => b.Subtract(a);
}
