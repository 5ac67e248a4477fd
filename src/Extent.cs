/*
 * Describes a range of longs as Start and Length plus a sign flag. EndOffset is one past the last
 * position, and an end of long.MaxValue marks the range as unbounded. Equality compares all three
 * fields, and Intersect, WithLength and TrimStart each return a new value instead of changing this
 * one.
 */
using System;

[SecondMarker]
[Flag]
[Inline]
internal struct Extent : IEquatable<Extent>
{
	public readonly bool IsPositive;

	public readonly long Length;

	public readonly long Start;

	public long EndOffset => Start + Length;

	public bool IsUnbounded => EndOffset == long.MaxValue;

	public bool Equals(Extent other)
	{
		if (IsPositive == other.IsPositive && Length == other.Length)
		{
			return Start == other.Start;
		}
		return false;
	}

	public override string ToString()
	{
		return TextBuilder.CreateFormatter("#[#..#[").AppendText(IsPositive ? "+" : "-", null).AppendNumber(Start, NumberStyle.Hexadecimal)
			.AppendLast(EndOffset, NumberStyle.Hexadecimal);
	}

	internal bool HasLength => Length > 0;

	internal Extent(long start, long length, bool isPositive)
	{
		Start = start;
		Length = length;
		IsPositive = isPositive;
	}

	internal Extent Intersect(Extent other)
	{
		long start = MathUtil.Max(Start, other.Start);
		long end = MathUtil.Min(EndOffset, other.EndOffset);
		// Ranges that do not overlap give a negative length: e.g. [0,10) and [20,30) give start 20
		// and length -10, which HasLength reports as false.
		return new Extent(start, end - start, IsPositive);
	}

	internal Extent WithLength(long length)
	{
		return new Extent(Start, length, false);
	}

	internal Extent TrimStart(long count)
	{
		return new Extent(Start + count, Length - count, true);
	}

	internal static readonly Extent Empty = new Extent(0L, 0L, false);
}
