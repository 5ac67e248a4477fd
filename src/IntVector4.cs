/*
 * An immutable vector of four ints with addition, subtraction, component access by index,
 * component-wise minimum and maximum, equality, hashing and formatting. Integer arithmetic wraps
 * on overflow in the default unchecked context. The static Serializer handles the array and binary
 * forms.
 */
using System;
using System.ComponentModel;

[SecondMarker]
[TypeConverter(typeof(IntVector4Properties))]
internal struct IntVector4 : IEquatable<IntVector4>
{
	public readonly int X;
	public readonly int Y;
	public readonly int Z;
	public readonly int W;
	
	public static readonly ISerializer<IntVector4> Serializer = new IntVector4Serializer();
	
	public static readonly IntVector4 Zero = new IntVector4(0, 0, 0, 0);

	public IntVector4(int x, int y, int z, int w)
	{
		X = x;
		Y = y;
		Z = z;
		W = w;
	}
	
	[HotPath]
	public IntVector4 Add(IntVector4 other) => new IntVector4(X + other.X, Y + other.Y, Z + other.Z, W + other.W);
	
	[HotPath]
	public int Component(int i, int or = 0)
	{
		if (i == 0)
			return X;
		if (i == 1)
			return Y;
		if (i == 2)
			return Z;
		if (i == 3)
			return W;
		return or;
	}
	
	[HotPath]
	public bool Equals(IntVector4 other) => X == other.X && Y == other.Y && Z == other.Z && W == other.W;

	/// <summary>
	/// The multiply-and-XOR chain makes the hash order-sensitive: (0,0,0,1) hashes to 1, while
	/// (1,0,0,0) hashes to 397³ = 62,570,773.
	/// </summary>
	[HotPath]
	public override int GetHashCode() => ((X * 397 ^ Y) * 397 ^ Z) * 397 ^ W;

	[HotPath]
	public IntVector4 Max(int x, int y, int z, int w) => new IntVector4(X > x ? X : x, Y > y ? Y : y, Z > z ? Z : z, W > w ? W : w);
	
	[HotPath]
	public IntVector4 Min(int x, int y, int z, int w) => new IntVector4(X < x ? X : x, Y < y ? Y : y, Z < z ? Z : z, W < w ? W : w);

	[HotPath]
	public IntVector4 Subtract(IntVector4 other) => new IntVector4(X - other.X, Y - other.Y, Z - other.Z, W - other.W);	
	
	[HotPath]
	public override string ToString() => Format(NumberStyle.Default);

	[HotPath]
	public string Format(NumberStyle style) =>
		TextBuilder.CreateWriter("(#,#,#,#)").First(X, style).Second(Y, style).Third(Z, style).Fourth(W, style);
}
