/*
 * Represents an axis-aligned 3D box by inclusive double minimum and maximum coordinates per axis,
 * with a formatter that writes the six values minimum corner first. FromCorners sorts arbitrary
 * corners before the constructor stores them, and the constructor itself never reorders. The
 * point, box and ray tests share the same inclusive comparisons, and the transformed-box
 * Intersects is built from Contains and the ray overload. Inverted is the seed for growing a box
 * with Clamp.
 */
using System;
using System.Runtime.CompilerServices;
using static TextBuilder;
using static MathUtil;
using static Box;

[Tag]
[Inline]
internal readonly partial struct Bounds32 : IEquatable<Bounds32>
{
	/// <summary>
	/// Nothing keeps Min at or below Max on an axis unless the value came from FromCorners.
	/// </summary>
	public readonly double MinX;
	public readonly double MaxX;
	public readonly double MinY;
	public readonly double MaxY;
	public readonly double MinZ;
	public readonly double MaxZ;

	public Vector3 Center => new Vector3(0.5f * (MinX + MaxX), 0.5f * (MinY + MaxY), 0.5f * (MinZ + MaxZ));
	/// <summary>
	/// Depth, Height and Width report 0 instead of a negative extent on an inverted axis, e.g. MinZ
	/// 5 and MaxZ 3 give 0.
	/// </summary>
	public double Depth => Max(0d, MaxZ - MinZ);
	public double Height => Max(0d, MaxY - MinY);
	public bool IsWithinBounds => MinX >= Inverted.MinX && MinY >= Inverted.MinY && MinZ >= Inverted.MinZ && MaxX <= Inverted.MaxX && MaxY <= Inverted.MaxY && MaxZ <= Inverted.MaxZ;
	public double Width => Max(0d, MaxX - MinX);

	/// <summary>
	/// Each axis is swapped independently, so any two opposite corners give the same box; e.g.
	/// (5,0,3) and (2,1,1) give Min (2,0,1) and Max (5,1,3).
	/// </summary>
	[HotPath]
	public static Bounds32 FromCorners(double x1, double y1, double z1, double x2, double y2, double z2)
	{
		if (x1 > x2) { var temp = x1; x1 = x2; x2 = temp; }
		if (y1 > y2) { var temp = y1; y1 = y2; y2 = temp; }
		if (z1 > z2) { var temp = z1; z1 = z2; z2 = temp; }
		return new Bounds32(x1, y1, z1, x2, y2, z2);
	}

	[HotPath]
	public static Bounds32 FromCorners(Vector3 corner1, Vector3 corner2)
		=> FromCorners(corner1.X, corner1.Y, corner1.Z, corner2.X, corner2.Y, corner2.Z);

	/// <summary>
	/// Returns -1 when the boxes are separated on some axis, 1 when this box lies wholly inside
	/// other, and 0 otherwise, including when this box encloses other. Separation uses strict
	/// comparisons, so boxes that only share a face count as overlapping.
	/// </summary>
	[HotPath]
	public int Relate(Bounds32 other)
	{
		if (MinX > other.MaxX || MinY > other.MaxY || MinZ > other.MaxZ || MaxX < other.MinX || MaxY < other.MinY || MaxZ < other.MinZ) {
			return -1;
		}
		if (MinX >= other.MinX && MinY >= other.MinY && MinZ >= other.MinZ && MaxX <= other.MaxX && MaxY <= other.MaxY && MaxZ <= other.MaxZ) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Places this box by transform and tests it against other in stages that stop at the first
	/// hit. First this box's corners are mapped into other's space. Then other's corners are mapped
	/// back by the inverse into this box's space. Finally the twelve edges of that mapped-back box
	/// are tested as bounded rays.
	/// </summary>
	[HotPath]
	public bool Intersects(Bounds32 other, Affine3d transform)
	{
		if (other.Contains(transform.TransformPoint(MinX, MinY, MinZ)) || other.Contains(transform.TransformPoint(MaxX, MinY, MinZ)) || other.Contains(transform.TransformPoint(MinX, MaxY, MinZ)) || other.Contains(transform.TransformPoint(MaxX, MaxY, MinZ)) || other.Contains(transform.TransformPoint(MinX, MinY, MaxZ)) || other.Contains(transform.TransformPoint(MaxX, MinY, MaxZ)) || other.Contains(transform.TransformPoint(MinX, MaxY, MaxZ)) || other.Contains(transform.TransformPoint(MaxX, MaxY, MaxZ)))
			return true;

		var c000 = transform.InverseTransformPoint(other.MinX, other.MinY, other.MinZ);
		var c100 = transform.InverseTransformPoint(other.MaxX, other.MinY, other.MinZ);
		var c010 = transform.InverseTransformPoint(other.MinX, other.MaxY, other.MinZ);
		var c110 = transform.InverseTransformPoint(other.MaxX, other.MaxY, other.MinZ);
		var c001 = transform.InverseTransformPoint(other.MinX, other.MinY, other.MaxZ);
		var c101 = transform.InverseTransformPoint(other.MaxX, other.MinY, other.MaxZ);
		var c011 = transform.InverseTransformPoint(other.MinX, other.MaxY, other.MaxZ);
		var c111 = transform.InverseTransformPoint(other.MaxX, other.MaxY, other.MaxZ);

		if (Contains(c000) || Contains(c100) || Contains(c010) || Contains(c110) || Contains(c001) || Contains(c101) || Contains(c011) || Contains(c111))
			return true;

		// Each edge joins a mapped corner to a neighbour that differs in one axis. The length
		// FromDelta returns is passed as maxDistance, so a hit beyond the edge's far end is not
		// counted.
		Box ray;
		var length = FromDelta(c000, c100.Subtract(c000), out ray);
		if (Intersects(ray, length))
			return true;

		length = FromDelta(c000, c010.Subtract(c000), out ray);
		if (Intersects(ray, length))
			return true;

		length = FromDelta(c000, c001.Subtract(c000), out ray);
		if (Intersects(ray, length))
			return true;

		length = FromDelta(c100, c110.Subtract(c100), out ray);
		if (Intersects(ray, length))
			return true;

		length = FromDelta(c100, c101.Subtract(c100), out ray);
		if (Intersects(ray, length))
			return true;

		length = FromDelta(c010, c110.Subtract(c010), out ray);
		if (Intersects(ray, length))
			return true;

		length = FromDelta(c010, c011.Subtract(c010), out ray);
		if (Intersects(ray, length))
			return true;

		length = FromDelta(c110, c111.Subtract(c110), out ray);
		if (Intersects(ray, length))
			return true;

		length = FromDelta(c001, c101.Subtract(c001), out ray);
		if (Intersects(ray, length))
			return true;

		length = FromDelta(c001, c011.Subtract(c001), out ray);
		if (Intersects(ray, length))
			return true;

		length = FromDelta(c101, c111.Subtract(c101), out ray);
		if (Intersects(ray, length))
			return true;

		length = FromDelta(c011, c111.Subtract(c011), out ray);
		if (Intersects(ray, length))
			return true;

		return false;
	}

	/// <summary>
	/// Counts only hits at a parameter d with 0 &lt;= d &lt;= maxDistance, where d is measured in
	/// multiples of ray.Direction, not in normalized distance.
	/// </summary>
	[HotPath]
	public bool Intersects(Box ray, double maxDistance = double.MaxValue)
	{
		// If the ray moves away from the box on an axis and its origin is already past that side,
		// it can never reach the box, so it is rejected early. A zero component skips this check.
		if (ray.Direction.X < 0.0f) {
			if (ray.Origin.X < MinX) {
				return false;
			}
		} else if (ray.Direction.X > 0.0f && ray.Origin.X > MaxX) {
			return false;
		}

		if (ray.Direction.Y < 0.0f) {
			if (ray.Origin.Y < MinY) {
				return false;
			}
		} else if (ray.Direction.Y > 0.0f && ray.Origin.Y > MaxY) {
			return false;
		}

		if (ray.Direction.Z < 0.0f) {
			if (ray.Origin.Z < MinZ) {
				return false;
			}
		} else if (ray.Direction.Z > 0.0f && ray.Origin.Z > MaxZ) {
			return false;
		}

		if (ray.Origin.X >= MinX && ray.Origin.X <= MaxX && ray.Origin.Y >= MinY && ray.Origin.Y <= MaxY && ray.Origin.Z >= MinZ && ray.Origin.Z <= MaxZ)
			return true;

		var toMinX = MinX - ray.Origin.X;
		var toMaxX = MaxX - ray.Origin.X;
		var toMinY = MinY - ray.Origin.Y;
		var toMaxY = MaxY - ray.Origin.Y;
		var toMinZ = MinZ - ray.Origin.Z;
		var toMaxZ = MaxZ - ray.Origin.Z;

		// For each of the six face planes, d is where the ray meets the plane, and the other two
		// offsets at d must lie within the face. E.g. origin (-2,0.5,0.5), direction (1,0,0), box
		// 0..1: d is 2, and ys and zs are 0, which lie in -0.5..0.5, so it is a hit. A zero
		// direction component gives an infinite or NaN d, which fails the range test for any
		// finite maxDistance.
		var d = toMinX / ray.Direction.X;
		if (d >= 0.0f && d <= maxDistance) {
			var ys = ray.Direction.Y * d;
			var zs = ray.Direction.Z * d;
			if (ys >= toMinY && ys <= toMaxY && zs >= toMinZ && zs <= toMaxZ)
				return true;
		}

		d = toMaxX / ray.Direction.X;
		if (d >= 0.0f && d <= maxDistance) {
			var ys = ray.Direction.Y * d;
			var zs = ray.Direction.Z * d;
			if (ys >= toMinY && ys <= toMaxY && zs >= toMinZ && zs <= toMaxZ)
				return true;
		}

		d = toMinY / ray.Direction.Y;
		if (d >= 0.0f && d <= maxDistance) {
			var xs = ray.Direction.X * d;
			var zs = ray.Direction.Z * d;
			if (xs >= toMinX && xs <= toMaxX && zs >= toMinZ && zs <= toMaxZ)
				return true;
		}

		d = toMaxY / ray.Direction.Y;
		if (d >= 0.0f && d <= maxDistance) {
			var xs = ray.Direction.X * d;
			var zs = ray.Direction.Z * d;
			if (xs >= toMinX && xs <= toMaxX && zs >= toMinZ && zs <= toMaxZ)
				return true;
		}

		d = toMinZ / ray.Direction.Z;
		if (d >= 0.0f && d <= maxDistance) {
			var xs = ray.Direction.X * d;
			var ys = ray.Direction.Y * d;
			if (xs >= toMinX && xs <= toMaxX && ys >= toMinY && ys <= toMaxY)
				return true;
		}

		d = toMaxZ / ray.Direction.Z;
		if (d >= 0.0f && d <= maxDistance) {
			var xs = ray.Direction.X * d;
			var ys = ray.Direction.Y * d;
			if (xs >= toMinX && xs <= toMaxX && ys >= toMinY && ys <= toMaxY)
				return true;
		}

		return false;
	}

	[HotPath]
	public bool Contains(Vector3 point)
		=> Contains(point.X, point.Y, point.Z);

	/// <summary>
	/// Inclusive on every axis, so points on a face count as inside.
	/// </summary>
	[HotPath]
	public bool Contains(double x, double y, double z)
		=> x >= MinX && x <= MaxX && y >= MinY && y <= MaxY && z >= MinZ && z <= MaxZ;

	[HotPath]
	public bool Equals(Bounds32 other)
		=> MinX == other.MinX
			&& MinY == other.MinY
			&& MinZ == other.MinZ
			&& MaxX == other.MaxX
			&& MaxY == other.MaxY
			&& MaxZ == other.MaxZ;

	/// <summary>
	/// Keeps the larger minimum and the smaller maximum on each axis. Disjoint inputs are not
	/// detected, e.g. X 0..1 with 3..4 gives 3..1, whose Width is 0.
	/// </summary>
	public Bounds32 Intersect(Bounds32 other)
		=> new Bounds32(Max(other.MinX, MinX), Max(other.MinY, MinY), Max(other.MinZ, MinZ), Min(other.MaxX, MaxX), Min(other.MaxY, MaxY), Min(other.MaxZ, MaxZ));

	public Bounds32 Clamp(Vector3 point)
		=> Clamp(point.X, point.Y, point.Z);

	/// <summary>
	/// Grows the box to include the point rather than limiting the point. Starting from Inverted,
	/// the first call gives a box of just that point, e.g. (1,2,3) gives Min and Max (1,2,3).
	/// </summary>
	public Bounds32 Clamp(double x, double y, double z)
		=> new Bounds32(Min(x, MinX), Min(y, MinY), Min(z, MinZ), Max(x, MaxX), Max(y, MaxY), Max(z, MaxZ));

	[HotPath]
	public Bounds32 Inflate(double amount)
		=> new Bounds32(MinX - amount, MinY - amount, MinZ - amount, MaxX + amount, MaxY + amount, MaxZ + amount);

	[HotPath]
	public override string ToString()
		=> CreateTokenizer("[#,#,#|#,#,#]")
		.Arg6(MinX)
		.Arg5(MinY)
		.Arg4(MinZ)
		.Arg3(MaxX)
		.Arg2(MaxY)
		.Arg1(MaxZ);

	/// <summary>
	/// Takes the minimum corner then the maximum corner, not the field declaration order.
	/// </summary>
	internal Bounds32(double minX, double minY, double minZ, double maxX, double maxY, double maxZ)
	{
		MinX = minX;
		MinY = minY;
		MinZ = minZ;
		MaxX = maxX;
		MaxY = maxY;
		MaxZ = maxZ;
	}

	public static readonly IDeserializer<Bounds32> Formatter = new DoubleBox3Formatter();
	/// <summary>
	/// All zeros is a single point at the origin, which Contains(0,0,0) accepts.
	/// </summary>
	public static readonly Bounds32 Empty = default(Bounds32);
	/// <summary>
	/// Every Min is above its Max, so Contains is false for every point, and Clamp from here starts
	/// with the first point.
	/// </summary>
	public static readonly Bounds32 Inverted = new Bounds32(double.MaxValue, double.MaxValue, double.MaxValue, -double.MaxValue, -double.MaxValue, -double.MaxValue);
	public static readonly Bounds32 Everything = new Bounds32(-double.MaxValue, -double.MaxValue, -double.MaxValue, double.MaxValue, double.MaxValue, double.MaxValue);
}

internal sealed class DoubleBox3Formatter : SerializerBase<Bounds32>
{
	/// <summary>
	/// Reads the doubles in the same order Serialize writes them, matching the constructor's
	/// parameter order.
	/// </summary>
	public override Bounds32 Deserialize(BinaryStream2 stream)
	{
		var minX = stream.ReadDouble();
		var minY = stream.ReadDouble();
		var minZ = stream.ReadDouble();
		var maxX = stream.ReadDouble();
		var maxY = stream.ReadDouble();
		var maxZ = stream.ReadDouble();
		return new Bounds32(minX, minY, minZ, maxX, maxY, maxZ);
	}

	public override void Serialize(BinaryStream2 stream, Bounds32 value)
	{
		stream.WriteDouble(value.MinX);
		stream.WriteDouble(value.MinY);
		stream.WriteDouble(value.MinZ);
		stream.WriteDouble(value.MaxX);
		stream.WriteDouble(value.MaxY);
		stream.WriteDouble(value.MaxZ);
	}
}
