/*
 * An immutable vector of four doubles that supports addition, subtraction, scaled division, dot
 * product, exact and tolerance-based equality, hashing and formatting. Every operation builds a
 * new value instead of changing fields. The static Serializer handles the array and binary forms.
 * Maximum carries the invalid sentinel in every component, and IsInvalid reports whether any
 * component is invalid.
 */
using System;
using System.ComponentModel;

[SecondMarker]
[TypeConverter(typeof(DoubleVector4Converter))]
internal partial struct DoubleVector4 : IEquatable<DoubleVector4>
{
	public readonly double X;
	public readonly double Y;
	public readonly double Z;
	public readonly double W;
	
	public static readonly ISerializer<DoubleVector4> Serializer = new DoubleVector4Serializer();
	
	/// <summary>
	/// Holds MathUtil.InvalidDouble in all four components, the same sentinel the serializer's Read
	/// substitutes for unreadable elements.
	/// </summary>
	public static readonly DoubleVector4 Maximum = new DoubleVector4(MathUtil.InvalidDouble, MathUtil.InvalidDouble, MathUtil.InvalidDouble, MathUtil.InvalidDouble);
	public static readonly DoubleVector4 Zero = new DoubleVector4(0, 0, 0, 0);
	
	/// <summary>
	/// One invalid component is enough to make the whole vector invalid.
	/// </summary>
	public bool IsInvalid => MathUtil.IsInvalid(X) || MathUtil.IsInvalid(Y) || MathUtil.IsInvalid(Z) || MathUtil.IsInvalid(W);

	public DoubleVector4(double x, double y, double z, double w)
	{
		X = x;
		Y = y;
		Z = z;
		W = w;
	}
	
	[HotPath]
	public DoubleVector4 Add(DoubleVector4 other) => new DoubleVector4(X + other.X, Y + other.Y, Z + other.Z, W + other.W);
	
	[HotPath]
	public DoubleVector4 Divide(double divisor)
	{
		// One division and four multiplications instead of four divisions. Results can differ from
		// X / divisor in the last bit; divisor of zero gives infinities or NaN rather than an exception.
		var inverse = 1 / divisor;
		return new DoubleVector4(X * inverse, Y * inverse, Z * inverse, W * inverse);
	}
	
	[HotPath]
	public double Dot(double x, double y, double z, double w) => X * x + Y * y + Z * z + W * w;
	
	/// <summary>
	/// Uses exact == per component, so a vector containing NaN never equals itself, and 0.0 equals
	/// -0.0.
	/// </summary>
	[HotPath]
	public bool Equals(DoubleVector4 other) => X == other.X && Y == other.Y && Z == other.Z && W == other.W;

	/// <summary>
	/// Each component goes through MathUtil.ApproximatelyEquals, and a single mismatch fails the
	/// whole comparison.
	/// </summary>
	[HotPath]
	public bool ApproximatelyEquals(DoubleVector4 other) => 
		MathUtil.ApproximatelyEquals(X, other.X) &&
		MathUtil.ApproximatelyEquals(Y, other.Y) &&
		MathUtil.ApproximatelyEquals(Z, other.Z) && 
	    MathUtil.ApproximatelyEquals(W, other.W);
	
	[HotPath]
	public bool ApproximatelyEquals(double x, double y, double z, double w) =>
		MathUtil.ApproximatelyEquals(X, x) && 
	    MathUtil.ApproximatelyEquals(Y, y) && 
	    MathUtil.ApproximatelyEquals(Z, z) && 
	    MathUtil.ApproximatelyEquals(W, w);
	
	[HotPath]
	public override int GetHashCode()
	{
		// XOR is order-independent, so for example (1,2,3,4) and (4,3,2,1) get the same hash.
		var hashCode = PlatformInfo.DoubleToBits(X);
		hashCode ^= PlatformInfo.DoubleToBits(Y);
		hashCode ^= PlatformInfo.DoubleToBits(Z);
		hashCode ^= PlatformInfo.DoubleToBits(W);
		// Before the cast to int, the upper 32 bits of the combined value are XORed into the lower
		// 32 bits, so the high-order bits still affect the hash.
		return (int) (hashCode >> 32 ^ hashCode);
	}

	[HotPath]
	public DoubleVector4 Subtract(DoubleVector4 other) => new DoubleVector4(X - other.X, Y - other.Y, Z - other.Z, W - other.W);
	
	[HotPath]
	public override string ToString() => Format(NumberStyle.Default);

	[HotPath]
	public string Format(NumberStyle style) =>
		TextBuilder.CreateWriter("(#,#,#,#)").First(X, style).Second(Y, style).Third(Z, style).Fourth(W, style);
}
