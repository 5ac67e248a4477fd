/*
 * Represents an axis-aligned block of integer cells by an inclusive minimum and maximum per axis,
 * with a formatter that writes the six ints minimum corner first. FromSize turns a size into the
 * last covered cell. Intersect returns the canonical Empty for disjoint inputs.
 */
using System;
using System.Runtime.CompilerServices;
using static TextBuilder;
using static MathUtil;

[Tag]
[Inline]
internal readonly partial struct CubeBounds : IEquatable<CubeBounds>
{
	public readonly int MinX;
	public readonly int MaxX;
	public readonly int MinY;
	public readonly int MaxY;
	public readonly int MinZ;
	public readonly int MaxZ;

	/// <summary>
	/// True when Min exceeds Max on any axis, as it does for Empty and Inverted.
	/// </summary>
	public bool IsEmpty => MinX > MaxX || MinY > MaxY || MinZ > MaxZ;

	[HotPath]
	public static CubeBounds FromCorners(int x1, int y1, int z1, int x2, int y2, int z2)
	{
		// The XOR swap runs only when the values differ, since x1 > x2, so it never zeroes a pair.
		if (x1 > x2) { x1 ^= x2; x2 ^= x1; x1 ^= x2; }
		if (y1 > y2) { y1 ^= y2; y2 ^= y1; y1 ^= y2; }
		if (z1 > z2) { z1 ^= z2; z2 ^= z1; z1 ^= z2; }
		return new CubeBounds(x1, y1, z1, x2, y2, z2);
	}

	[HotPath]
	public static CubeBounds FromCorners(Edge corner1, Edge corner2)
		=> FromCorners(corner1.X, corner1.Y, corner1.Z, corner2.X, corner2.Y, corner2.Z);

	/// <summary>
	/// Max is the last covered cell, so a width of 4 from x 2 gives MaxX 5. A width of 0 gives MaxX
	/// = x - 1, which IsEmpty reports, and negative sizes are not clamped.
	/// </summary>
	[HotPath]
	public static CubeBounds FromSize(int x, int y, int z, int width, int height, int depth)
		=> new CubeBounds(x, y, z, x + width - 1, y + height - 1, z + depth - 1);

	[HotPath]
	public int Relate(CubeBounds other)
	{
		if (MinX > other.MaxX || MinY > other.MaxY || MinZ > other.MaxZ || MaxX < other.MinX || MaxY < other.MinY || MaxZ < other.MinZ) {
			return -1;
		}
		if (MinX >= other.MinX && MinY >= other.MinY && MinZ >= other.MinZ && MaxX <= other.MaxX && MaxY <= other.MaxY && MaxZ <= other.MaxZ) {
			return 1;
		}
		return 0;
	}

	[HotPath]
	public bool Contains(Edge point)
		=> Contains(point.X, point.Y, point.Z);

	[HotPath]
	public bool Contains(int x, int y, int z)
		=> x >= MinX && x <= MaxX && y >= MinY && y <= MaxY && z >= MinZ && z <= MaxZ;

	[HotPath]
	public bool Equals(CubeBounds other)
		=> MinX == other.MinX
			&& MinY == other.MinY
			&& MinZ == other.MinZ
			&& MaxX == other.MaxX
			&& MaxY == other.MaxY
			&& MaxZ == other.MaxZ;

	/// <summary>
	/// Grows the block to include the point. From Inverted, the point (5,5,5) gives a single cell,
	/// but from Empty it gives 0..5 on each axis.
	/// </summary>
	public CubeBounds ClampTo(Edge point)
		=> new CubeBounds(Min(point.X, MinX), Min(point.Y, MinY), Min(point.Z, MinZ), Max(point.X, MaxX), Max(point.Y, MaxY), Max(point.Z, MaxZ));

	/// <summary>
	/// Overlap of [0..4] and [3..9] on X gives [3..4]. A gap on any axis, e.g. [0..1] with [5..6],
	/// returns Empty.
	/// </summary>
	[HotPath]
	public CubeBounds Intersect(CubeBounds other)
	{
		var x = Max(MinX, other.MinX);
		var y = Max(MinY, other.MinY);
		var z = Max(MinZ, other.MinZ);
		var x2 = Min(MaxX, other.MaxX);
		var y2 = Min(MaxY, other.MaxY);
		var z2 = Min(MaxZ, other.MaxZ);
		if (x > x2 || y > y2 || z > z2)
			return Empty;
		return new CubeBounds(x, y, z, x2, y2, z2);
	}

	[HotPath]
	public override string ToString()
		=> CreateTokenizer("[#,#,#|#,#,#]")
		.Arg6(MinX)
		.Arg5(MinY)
		.Arg4(MinZ)
		.Arg3(MaxX)
		.Arg2(MaxY)
		.Arg1(MaxZ);

	internal CubeBounds(int minX, int minY, int minZ, int maxX, int maxY, int maxZ)
	{
		MinX = minX;
		MinY = minY;
		MinZ = minZ;
		MaxX = maxX;
		MaxY = maxY;
		MaxZ = maxZ;
	}

	public static readonly IDeserializer<CubeBounds> Formatter = new IntBox3Formatter();
	public static readonly CubeBounds Empty = new CubeBounds(0, 0, 0, -1, -1, -1);
	public static readonly CubeBounds Inverted = new CubeBounds(int.MaxValue, int.MaxValue, int.MaxValue, int.MinValue, int.MinValue, int.MinValue);
	public static readonly CubeBounds Everything = new CubeBounds(int.MinValue, int.MinValue, int.MinValue, int.MaxValue, int.MaxValue, int.MaxValue);
}

internal sealed class IntBox3Formatter : SerializerBase<CubeBounds>
{
	public override CubeBounds Deserialize(BinaryStream2 stream)
	{
		var minX = stream.ReadInt32();
		var minY = stream.ReadInt32();
		var minZ = stream.ReadInt32();
		var maxX = stream.ReadInt32();
		var maxY = stream.ReadInt32();
		var maxZ = stream.ReadInt32();
		return new CubeBounds(minX, minY, minZ, maxX, maxY, maxZ);
	}

	public override void Serialize(BinaryStream2 stream, CubeBounds value)
	{
		stream.WriteInt32(value.MinX);
		stream.WriteInt32(value.MinY);
		stream.WriteInt32(value.MinZ);
		stream.WriteInt32(value.MaxX);
		stream.WriteInt32(value.MaxY);
		stream.WriteInt32(value.MaxZ);
	}
}
