/*
 * An immutable four-sided inset with per-side arithmetic. Add sums per side and clamps each result
 * at zero. Shrink takes the per-side maximum with the given values. ZeroSides clears the side
 * opposite the aligned edge.
 */
using System;

[TestHook]
[Flag]
[Inline]
internal partial struct Margin : IEquatable<Margin>
{
	public int Horizontal
	{
		get
		{
			return Left + Right;
		}
	}

	public int Vertical
	{
		get
		{
			return Top + Bottom;
		}
	}

	public Margin(int all)
	{
		Left = all;
		Top = all;
		Right = all;
		Bottom = all;
	}

	public Margin(int left, int top, int right, int bottom)
	{
		Left = left;
		Top = top;
		Right = right;
		Bottom = bottom;
	}

	public Margin Add(Margin other)
	{
		return Add(other.Left, other.Top, other.Right, other.Bottom);
	}

	/// <summary>
	/// Each side is clamped at zero. For example, new Margin(2).Add(-3, 1, 0, 0) gives Left 0, Top
	/// 3, Right 2, Bottom 2.
	/// </summary>
	public Margin Add(int left, int top, int right, int bottom)
	{
		return new Margin(MathUtil.Max(0, Left + left), MathUtil.Max(0, Top + top), MathUtil.Max(0, Right + right), MathUtil.Max(0, Bottom + bottom));
	}

	public bool Equals(Margin other)
	{
		return Right == other.Right && Top == other.Top && Bottom == other.Bottom && Left == other.Left;
	}

	/// <summary>
	/// Each side becomes the larger of the current and given value, so no side ever decreases. For
	/// example, Margin(2).Shrink(1, 4, 0, 0) gives 2, 4, 2, 2.
	/// </summary>
	public Margin Shrink(int left, int top, int right, int bottom)
	{
		return new Margin(MathUtil.Max(Left, left), MathUtil.Max(Top, top), MathUtil.Max(Right, right), MathUtil.Max(Bottom, bottom));
	}

	/// <summary>
	/// A Right horizontal alignment zeroes Left and a Left alignment zeroes Right. Bottom zeroes
	/// Top and Top zeroes Bottom. Other alignments keep all four sides.
	/// </summary>
	public Margin ZeroSides(TextFlags alignment)
	{
		return new Margin(((alignment & TextFlags.HorizontalMask) == TextFlags.Right) ? 0 : Left, ((alignment & TextFlags.VerticalMask) == TextFlags.Bottom) ? 0 : Top, ((alignment & TextFlags.HorizontalMask) == TextFlags.Left) ? 0 : Right, ((alignment & TextFlags.VerticalMask) == TextFlags.Top) ? 0 : Bottom);
	}

	public override string ToString()
	{
		return TextBuilder.CreateWriter("[#,#,#,#]").Fill4((double)Left, NumberStyle.Default).Fill3((double)Top, NumberStyle.Default).Fill2((double)Right, NumberStyle.Default).Fill1((double)Bottom, NumberStyle.Default);
	}

	public static readonly Margin Uniform = new Margin(2);

	public static readonly Margin Zero = new Margin(0, 0, 0, 0);

	public readonly int Right;

	public readonly int Top;

	public readonly int Bottom;

	public readonly int Left;
}
