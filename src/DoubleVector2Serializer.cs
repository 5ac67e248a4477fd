/// <summary>
/// Converts Point2 between an array form and a binary form of two doubles. Read returns the
/// fallback `or` if the reader is null, if GuardCount(2) fails, or if IsInvalid flags the result;
/// unreadable elements become MathUtil.InvalidDouble. Baked appends X then Y, the order Read
/// expects. ReadBinary relies on C# evaluating arguments left to right, so X is read before Y.
/// </summary>
internal sealed class DoubleVector2Serializer : SerializerBase<Point2>, ISerializer<Point2>, IDeserializer<Point2>, Codec<Point2>
{
	public Point2 Read(ArrayReader reader, Point2 or = default)
	{
		if (reader == null || !reader.GuardCount(2)) 
			return or;
		var x = reader.Get(0).OptDouble(MathUtil.InvalidDouble);
		var y = reader.Get(1).OptDouble(MathUtil.InvalidDouble);
		var t = new Point2(x, y);
		return t.IsInvalid ? or : t;
	}

	public ArrayBuilder Baked(Point2 value) => new ArrayBuilder().Append(value.X).Append(value.Y);

	public override Point2 ReadBinary(BinaryStream2 stream) => new Point2(stream.ReadDouble(), stream.ReadDouble());

	public override void WriteBinary(BinaryStream2 stream, Point2 value)
	{
		stream.WriteDouble(value.X);
		stream.WriteDouble(value.Y);
	}

	protected override Point2 Add(Point2 a, Point2 b) => a.Add(b);

	protected override Point2 Subtract(Point2 a, Point2 b) => b.Subtract(a);
}
