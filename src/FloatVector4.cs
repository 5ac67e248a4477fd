/*
 * An immutable vector of four floats with addition, dot product, component-wise maximum, exact
 * equality, hashing and formatting; each operation returns a new value. The static Serializer
 * handles the array and binary forms, and FloatVector4Properties is attached as its TypeConverter.
 */
using System;
using System.ComponentModel;

[SecondMarker]
[TypeConverter(typeof(FloatVector4Properties))]
internal struct FloatVector4 : IEquatable<FloatVector4>
{
	public readonly float X;
	public readonly float Y;
	public readonly float Z;
	public readonly float W;
	
	public static readonly ISerializer<FloatVector4> Serializer = new FloatVector4Serializer();
	
	/// <summary>
	/// Every component holds MathUtil.InvalidFloat, the sentinel the serializer's Read uses for
	/// unreadable elements.
	/// </summary>
	public static readonly FloatVector4 Maximum = new FloatVector4(MathUtil.InvalidFloat, MathUtil.InvalidFloat, MathUtil.InvalidFloat, MathUtil.InvalidFloat);
	public static readonly FloatVector4 Zero = new FloatVector4(0f, 0f, 0f, 0f);
	
	public bool IsInvalid => MathUtil.IsInvalid(X) || MathUtil.IsInvalid(Y) || MathUtil.IsInvalid(Z) || MathUtil.IsInvalid(W);

	public FloatVector4(float x, float y, float z, float w)
	{
		X = x;
		Y = y;
		Z = z;
		W = w;
	}
	
	[HotPath]
	public FloatVector4 Add(FloatVector4 other) => new FloatVector4(X + other.X, Y + other.Y, Z + other.Z, W + other.W);
	
	[HotPath]
	public FloatVector4 Add(float x, float y, float z, float w) => new FloatVector4(X + x, Y + y, Z + z, W + w);
	
	[HotPath]
	public float Dot(float x, float y, float z, float w) => X * x + Y * y + Z * z + W * w;

	/// <summary>
	/// Exact == comparison, so NaN components make a vector unequal to itself.
	/// </summary>
	[HotPath]
	public bool Equals(FloatVector4 other) => X == other.X && Y == other.Y && Z == other.Z && W == other.W;

	/// <summary>
	/// The XOR of the component bits ignores order, so swapping any two components leaves the hash
	/// unchanged.
	/// </summary>
	[HotPath]
	public override int GetHashCode() => PlatformInfo.SingleToBits(X) ^ PlatformInfo.SingleToBits(Y) ^ PlatformInfo.SingleToBits(Z) ^ PlatformInfo.SingleToBits(W);
	
	/// <summary>
	/// A comparison with NaN is false, so the argument wins: X=NaN with x=1 gives 1, but X=1 with
	/// x=NaN gives NaN.
	/// </summary>
	[HotPath]
	public FloatVector4 Max(float x, float y, float z, float w) => new FloatVector4(X > x ? X : x, Y > y ? Y : y, Z > z ? Z : z, W > w ? W : w);

	[HotPath]
	public FloatVector4 Subtract(FloatVector4 other) => new FloatVector4(X - other.X, Y - other.Y, Z - other.Z, W - other.W);
	
	[HotPath]
	public override string ToString() => Format(NumberStyle.Float);

	[HotPath]
	public string Format(NumberStyle style) =>
		TextBuilder.CreateWriter("(#,#,#,#)").First(X, style).Second(Y, style).Third(Z, style).Fourth(W, style);
}
