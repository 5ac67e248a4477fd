/*
 * Holds the data behind a glyph atlas. GlyphEntry pairs a character with its bitmap, offset and
 * order value, and it sorts so that taller bitmaps come first. GlyphShadow carries glyph metrics
 * and a sampling helper that looks at neighbouring offsets.
 */
using System;

[TestHook]
[Flag]
internal partial struct GlyphEntry : IEquatable<GlyphEntry>, IComparable<GlyphEntry>
{
	public readonly char       Character;
	public readonly Size2      Spacing;
	public readonly ColorBuffer Bitmap;
	public readonly int        Order;
	
	[Skip]
	public int CompareTo(GlyphEntry other)
	{
		int comparison;
		// Sorts by bitmap height, tallest first, then by Order, largest first, then by Character
		// in ascending order. Negating the comparison reverses the first two keys.
		if ((comparison = ArrayUtil.Compare(Bitmap.Height4, other.Bitmap.Height4)) != 0)
			return -comparison;
		if ((comparison = ArrayUtil.Compare(Order, other.Order)) != 0)
			return -comparison;
		return ArrayUtil.Compare(Character, other.Character);
	}

	internal GlyphEntry(char ch, ColorBuffer bitmap, Size2 spacing, int order)
	{
		this.Character = ch;
		this.Bitmap    = bitmap;
		this.Spacing   = spacing;
		this.Order     = order;
	}
}

internal sealed partial class GlyphShadow
{
	public readonly Rect   Font;
	public readonly char   Character;
	public readonly Size2  Spacing;
	public readonly int    Advance;
	private float[] glyphCoords;
	private float[] glyphWidth;
	private readonly sbyte[]              sample_samples;

	internal GlyphShadow(Rect font, char ch, Size2 spacing, int advance, sbyte[] sample_samples)
	{
		this.sample_samples  = sample_samples;
		this.Font    = font;
		Character   = ch;
		this.Spacing    = spacing;
		this.Advance = advance;
	}

	[HotPath]
	private int Sample(int a, int b, int x)
	{
		int result = 255;
		// Takes the minimum over offsets -x to x around b, using the two-argument overload.
		for (var i = -x; i <= x; i++)
		{
			int v = Sample(a, b + i);
			// Each step away from b halves the darkness (255 - v). For example, v = 55 at offset 1
			// becomes 255 - 200 / 2 = 155.
			v = 255 - (255 - v) / (1 << Math.Abs(i));
			result = Math.Min(result, v);
		}
		return result;
	}
}
