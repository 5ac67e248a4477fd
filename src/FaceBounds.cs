/*
 * Represents an inclusive 2D range on long coordinates, with a formatter that reads and writes the
 * four values in the order MinX, MinY, MaxX, MaxY. Empty, Inverted and Everything give fixed
 * reference values.
 */
using System;
using System.Runtime.CompilerServices;
using static TextBuilder;
using static MathUtil;

[Tag]
[Inline]
internal readonly partial struct FaceBounds : IEquatable<FaceBounds>
{
	public readonly long MinX;
	public readonly long MaxX;
	public readonly long MinY;
	public readonly long MaxY;

	public LongVector2 MinCorner => new LongVector2(MinX, MinY);

	/// <summary>
	/// A negative size is raised to 0 first, so FromSize(10, 20, 3, 0) gives X 10..12 and Y 20..19,
	/// which is inverted.
	/// </summary>
	[HotPath]
	public static FaceBounds FromSize(long x, long y, long width, long height)
		=> new FaceBounds(x, y, x + Max(width, 0L) - 1, y + Max(height, 0L) - 1);

	[HotPath]
	public bool Equals(FaceBounds other)
		=> MinX == other.MinX
			&& MinY == other.MinY
			&& MaxX == other.MaxX
			&& MaxY == other.MaxY;

	[HotPath]
	public override string ToString()
		=> CreateWriter("[#,#|#,#]")
		.Arg4(MinX)
		.Arg3(MinY)
		.Arg2(MaxX)
		.Arg1(MaxY);

	internal FaceBounds(long minX, long minY, long maxX, long maxY)
	{
		MinX = minX;
		MinY = minY;
		MaxX = maxX;
		MaxY = maxY;
	}

	public static readonly IDeserializer<FaceBounds> Formatter = new LongRectFormatter();
	/// <summary>
	/// Max is one below Min, which is a zero-size range at the origin.
	/// </summary>
	public static readonly FaceBounds Empty = new FaceBounds(0L, 0L, -1L, -1L);
	public static readonly FaceBounds Inverted = new FaceBounds(long.MaxValue, long.MaxValue, long.MinValue, long.MinValue);
	public static readonly FaceBounds Everything = new FaceBounds(long.MinValue, long.MinValue, long.MaxValue, long.MaxValue);
}

internal sealed class LongRectFormatter : SerializerBase<FaceBounds>
{
	public override FaceBounds Deserialize(BinaryStream2 stream)
	{
		var minX = stream.ReadInt64();
		var minY = stream.ReadInt64();
		var maxX = stream.ReadInt64();
		var maxY = stream.ReadInt64();
		return new FaceBounds(minX, minY, maxX, maxY);
	}

	public override void Serialize(BinaryStream2 stream, FaceBounds value)
	{
		stream.WriteInt64(value.MinX);
		stream.WriteInt64(value.MinY);
		stream.WriteInt64(value.MaxX);
		stream.WriteInt64(value.MaxY);
	}
}
