/*
 * Represents an inclusive integer rectangle, where Width and Height count cells and are 0 on an
 * inverted axis. FromCorners and FromSize sort or clamp their inputs, while Intersect, Union and
 * Offset build new values directly. A formatter writes the four ints as MinX, MinY, MaxX, MaxY.
 */
using System;
using System.Runtime.CompilerServices;
using static TextBuilder;
using static MathUtil;

[Tag]
[Inline]
internal readonly partial struct Rect : IEquatable<Rect>
{
	public readonly int MinX;
	public readonly int MaxX;
	public readonly int MinY;
	public readonly int MaxY;

	/// <summary>
	/// The product is taken in long, so 100000 by 100000 gives 10^10 without int overflow.
	/// </summary>
	public long Area => Max(0, (long)Width * Height);
	public Size2 CornerMinXMaxY => new Size2(MinX, MaxY);
	public Size2 CornerMaxXMaxY => new Size2(MaxX, MaxY);
	/// <summary>
	/// Shift binds looser than +, and an arithmetic shift rounds down, so the midpoint rounds up.
	/// E.g. [0..3] gives 2, and [-3..0] gives -1.
	/// </summary>
	public Size2 Center => new Size2(MinX + MaxX + 1 >> 1, (MinY + MaxY + 1) >> 1);
	public int Height => MinY > MaxY ? 0 : MaxY - MinY + 1;
	public bool IsEmpty => MinX > MaxX || MinY > MaxY;
	public Size2 Size => new Size2(Width, Height);
	public Size2 CornerMinXMinY => new Size2(MinX, MinY);
	public Size2 CornerMaxXMinY => new Size2(MaxX, MinY);
	public int Width => MinX > MaxX ? 0 : MaxX - MinX + 1;

	[HotPath]
	public static Rect FromCorners(int x1, int y1, int x2, int y2)
	{
		if (x1 > x2) {
			x1 ^= x2;
			x2 ^= x1;
			x1 ^= x2;
		}
		if (y1 > y2) {
			y1 ^= y2;
			y2 ^= y1;
			y1 ^= y2;
		}
		return new Rect(x1, y1, x2, y2);
	}

	[HotPath]
	public static Rect FromCorners(Size2 corner1, Size2 corner2)
		=> FromCorners(corner1.X, corner1.Y, corner2.X, corner2.Y);

	[HotPath]
	public static Rect FromSize(int x, int y, int width, int height)
		=> new Rect(x, y, x + Max(width, 0) - 1, y + Max(height, 0) - 1);

	[HotPath]
	public int Relate(Rect other)
	{
		if (MinX > other.MaxX || MinY > other.MaxY || MaxX < other.MinX || MaxY < other.MinY) {
			return -1;
		}
		if (MinX >= other.MinX && MinY >= other.MinY && MaxX <= other.MaxX && MaxY <= other.MaxY) {
			return 1;
		}
		return 0;
	}

	[HotPath]
	public Size2 Clamp(int x, int y)
	{
		return new Size2(MathUtil.Clamp(x, MinX, MaxX), MathUtil.Clamp(y, MinY, MaxY));
	}

	[HotPath]
	public Size2 Clamp(Size2 point)
		=> Clamp(point.X, point.Y);

	[HotPath]
	public bool Contains(Size2 point)
		=> Contains(point.X, point.Y);

	[HotPath]
	public bool Contains(int x, int y)
		=> x >= MinX && x <= MaxX && y >= MinY && y <= MaxY;

	[HotPath]
	public bool ContainsRect(Rect other)
		=> MinX <= other.MinX && MinY <= other.MinY && MaxX >= other.MaxX && MaxY >= other.MaxY;

	[HotPath]
	public bool Equals(Rect other)
		=> MinX == other.MinX
			&& MinY == other.MinY
			&& MaxX == other.MaxX
			&& MaxY == other.MaxY;

	/// <summary>
	/// Empty is not an identity for Union: Empty with [5..6] gives [0..6]. Union with Inverted
	/// yields the other rectangle.
	/// </summary>
	public Rect Union(Rect other)
		=> new Rect(Min(other.MinX, MinX), Min(other.MinY, MinY), Max(other.MaxX, MaxX), Max(other.MaxY, MaxY));

	/// <summary>
	/// Disjoint inputs give Min above Max, which IsEmpty reports, rather than the Empty value.
	/// </summary>
	[HotPath]
	public Rect Intersect(Rect other)
	{
		var minX = Max(MinX, other.MinX);
		var minY = Max(MinY, other.MinY);
		var maxX = Min(MaxX, other.MaxX);
		var maxY = Min(MaxY, other.MaxY);
		return new Rect(minX, minY, maxX, maxY);
	}

	/// <summary>
	/// Each margin moves one edge outward, with top lowering MinY. Because the result goes through
	/// FromCorners, crossed edges are re-sorted, so [0..10] with -6 on both sides gives [4..6].
	/// </summary>
	public Rect Expand(int top, int left, int bottom, int right)
		=> FromCorners(MinX - left, MinY - top, MaxX + right, MaxY + bottom);

	[HotPath]
	public override string ToString()
		=> CreateWriter("[#,#|#,#]")
		.Arg4(MinX)
		.Arg3(MinY)
		.Arg2(MaxX)
		.Arg1(MaxY);

	[HotPath]
	public Rect Offset(Size2 offset)
		=> Offset(offset.X, offset.Y);

	[HotPath]
	public Rect Offset(int dx, int dy)
		=> new Rect(MinX + dx, MinY + dy, MaxX + dx, MaxY + dy);

	internal Rect(int minX, int minY, int maxX, int maxY)
	{
		MinX = minX;
		MinY = minY;
		MaxX = maxX;
		MaxY = maxY;
	}

	public static readonly IDeserializer<Rect> Formatter = new IntRectFormatter();
	public static readonly Rect Empty = new Rect(0, 0, -1, -1);
	public static readonly Rect Inverted = new Rect(int.MaxValue, int.MaxValue, int.MinValue, int.MinValue);
	public static readonly Rect Everything = new Rect(int.MinValue, int.MinValue, int.MaxValue, int.MaxValue);
}

internal sealed class IntRectFormatter : SerializerBase<Rect>
{
	public override Rect Deserialize(BinaryStream2 stream)
	{
		var minX = stream.ReadInt32();
		var minY = stream.ReadInt32();
		var maxX = stream.ReadInt32();
		var maxY = stream.ReadInt32();
		return new Rect(minX, minY, maxX, maxY);
	}

	public override void Serialize(BinaryStream2 stream, Rect value)
	{
		stream.WriteInt32(value.MinX);
		stream.WriteInt32(value.MinY);
		stream.WriteInt32(value.MaxX);
		stream.WriteInt32(value.MaxY);
	}
}
