/*
 * Reads and writes a Rect2f as four single-precision floats in the order MinX, MinY, MaxX, MaxY,
 * and Deserialize expects the same order Serialize uses.
 */
using static TextBuilder;

internal sealed class Rect2fSerializer : SerializerBase<Rect2f>
{
	public override Rect2f Deserialize(BinaryStream2 stream)
	{
		var minX = stream.ReadSingle();
		var minY = stream.ReadSingle();
		var maxX = stream.ReadSingle();
		var maxY = stream.ReadSingle();
		return new Rect2f(minX, minY, maxX, maxY);
	}

	public override void Serialize(BinaryStream2 stream, Rect2f value)
	{
		stream.WriteSingle(value.MinX);
		stream.WriteSingle(value.MinY);
		stream.WriteSingle(value.MaxX);
		stream.WriteSingle(value.MaxY);
	}
}
