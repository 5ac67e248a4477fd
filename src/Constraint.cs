[TestHook]
[Flag]
[Inline]
internal partial struct Constraint
{
	/// <summary>
	/// Only the bounds bit (4) is marked as set, so a later Merge can still take alignment, margins
	/// and padding from an overlay, even though InnerPadding starts at Margin.Uniform and alignment
	/// starts at Left | Top.
	/// </summary>
	[Factory]
	[HotPath]
	public static Constraint Create(Rect role)
	{
		return new Constraint(TextFlags.Left | TextFlags.Top, default(BindMode), role, default(BindMode), default(BindMode), Margin.Zero, Margin.Uniform, Size2.Zero, Size2.Zero, 4);
	}

	/// <summary>
	/// Like the Rect overload but with zero padding; width and height default to 1, and again only
	/// the bounds bit (4) is marked as set.
	/// </summary>
	[Factory]
	[HotPath]
	public static Constraint Create(int left, int top, int width = 1, int height = 1)
	{
		return new Constraint(TextFlags.Left | TextFlags.Top, default(BindMode), Rect.Create(left, top, width, height), default(BindMode), default(BindMode), Margin.Zero, Margin.Zero, Size2.Zero, Size2.Zero, 4);
	}

	[HotPath]
	public Constraint WithAlignment(TextFlags alignment)
	{
		return new Constraint(alignment, WidthMode, Bounds, HeightMode, Overflow, OuterMargin, InnerPadding, Offset, Gap, setMask | 1);
	}

	/// <summary>
	/// Zeroes both the outer margin and the inner padding and marks both as set (0x10 | 0x40), so a
	/// later Merge will not refill them from an overlay.
	/// </summary>
	[HotPath]
	public Constraint Reset()
	{
		return new Constraint(Alignment, WidthMode, Bounds, HeightMode, Overflow, Margin.Zero, Margin.Zero, Offset, Gap, setMask | 0x10 | 0x40);
	}

	[HotPath]
	public Constraint WithWidth(BindMode collapse)
	{
		return new Constraint(Alignment, collapse, Bounds, HeightMode, Overflow, OuterMargin, InnerPadding, Offset, Gap, setMask | 2);
	}

	[HotPath]
	public Constraint WithHeight(BindMode crossCollapse)
	{
		return new Constraint(Alignment, WidthMode, Bounds, crossCollapse, Overflow, OuterMargin, InnerPadding, Offset, Gap, setMask | 8);
	}

	[HotPath]
	public Constraint WithMargin(int inset)
	{
		return new Constraint(Alignment, WidthMode, Bounds, HeightMode, Overflow, new Margin(inset), InnerPadding, Offset, Gap, setMask | 0x10);
	}

	[HotPath]
	public Constraint WithMargin(Margin inset)
	{
		return new Constraint(Alignment, WidthMode, Bounds, HeightMode, Overflow, inset, InnerPadding, Offset, Gap, setMask | 0x10);
	}

	[HotPath]
	public Constraint WithGap(Size2 gap)
	{
		return new Constraint(Alignment, WidthMode, Bounds, HeightMode, Overflow, OuterMargin, InnerPadding, Offset, gap, setMask | 0x20);
	}

	[HotPath]
	public Constraint WithPadding(int margin)
	{
		return new Constraint(Alignment, WidthMode, Bounds, HeightMode, Overflow, OuterMargin, new Margin(margin), Offset, Gap, setMask | 0x40);
	}

	[HotPath]
	public Constraint WithPadding(Margin margin)
	{
		return new Constraint(Alignment, WidthMode, Bounds, HeightMode, Overflow, OuterMargin, margin, Offset, Gap, setMask | 0x40);
	}

	[HotPath]
	public Constraint WithPaddingSides(int top, int left, int bottom, int right)
	{
		return new Constraint(Alignment, WidthMode, Bounds, HeightMode, Overflow, OuterMargin, new Margin(top, left, bottom, right), Offset, Gap, setMask | 0x40);
	}

	/// <summary>
	/// Fills in only the properties this value has not set and the overlay has, so every property
	/// this value has set wins. For example, if this has mask 0x14 (bounds, margin 3) and the
	/// overlay has mask 0x50 (margin 5, padding 1), the result keeps margin 3, takes padding 1 and
	/// ends with mask 0x54. Each bit is tested on its own, so testing result.setMask as it grows
	/// gives the same outcome as testing this.setMask.
	/// </summary>
	[HotPath]
	public Constraint Merge(Constraint overlay)
	{
		Constraint result = this;
		if ((result.setMask & 1) == 0 && (overlay.setMask & 1) != 0)
		{
			result = result.WithAlignment(overlay.Alignment);
		}
		if ((result.setMask & 2) == 0 && (overlay.setMask & 2) != 0)
		{
			result = result.WithWidth(overlay.WidthMode);
		}
		if ((result.setMask & 4) == 0 && (overlay.setMask & 4) != 0)
		{
			// There is no WithBounds method, so the bounds are copied through the constructor with
			// bit 4 added.
			result = new Constraint(result.Alignment, result.WidthMode, overlay.Bounds, result.HeightMode, result.Overflow, result.OuterMargin, result.InnerPadding, result.Offset, result.Gap, result.setMask | 4);
		}
		if ((result.setMask & 8) == 0 && (overlay.setMask & 8) != 0)
		{
			result = result.WithHeight(overlay.HeightMode);
		}
		if ((result.setMask & 0x10) == 0 && (overlay.setMask & 0x10) != 0)
		{
			result = result.WithMargin(overlay.OuterMargin);
		}
		if ((result.setMask & 0x20) == 0 && (overlay.setMask & 0x20) != 0)
		{
			result = result.WithGap(overlay.Gap);
		}
		if ((result.setMask & 0x40) == 0 && (overlay.setMask & 0x40) != 0)
		{
			result = result.WithPadding(overlay.InnerPadding);
		}
		if ((result.setMask & 0x80) == 0 && (overlay.setMask & 0x80) != 0)
		{
			result = result.WithOverflow(overlay.Overflow);
		}
		if ((result.setMask & 0x100) == 0 && (overlay.setMask & 0x100) != 0)
		{
			result = result.WithOffset(overlay.Offset);
		}
		return result;
	}

	[HotPath]
	public Constraint WithOverflow(BindMode opacity)
	{
		return new Constraint(Alignment, WidthMode, Bounds, HeightMode, opacity, OuterMargin, InnerPadding, Offset, Gap, setMask | 0x80);
	}

	[HotPath]
	public Constraint WithOffset(Size2 offset)
	{
		return new Constraint(Alignment, WidthMode, Bounds, HeightMode, Overflow, OuterMargin, InnerPadding, offset, Gap, setMask | 0x100);
	}

	/// <summary>
	/// The parameters run alignment, width, bounds, height, overflow, margin, padding, offset, gap,
	/// mask, which is not the field order. Every With method passes all fields back positionally,
	/// so a new field must be threaded through each call in this order.
	/// </summary>
	private Constraint(TextFlags alignment, BindMode width, Rect bounds, BindMode height, BindMode overflow, Margin margin, Margin padding, Size2 offset, Size2 gap, int mask)
	{
		setMask = mask;
		Alignment = alignment;
		WidthMode = width;
		Bounds = bounds;
		HeightMode = height;
		Overflow = overflow;
		OuterMargin = margin;
		InnerPadding = padding;
		Offset = offset;
		Gap = gap;
	}

	/// <summary>
	/// Standard has padding 1 and margin 2 with mask 0x50. Empty has mask 0, so merging an overlay
	/// into Empty takes every property the overlay has set.
	/// </summary>
	static Constraint()
	{
		Constraint constraint = default(Constraint);
		constraint = constraint.WithPadding(1);
		Standard = constraint.WithMargin(2);
		Empty = default(Constraint);
	}

	public static readonly Constraint Standard;

	public static readonly Constraint Empty;

	public readonly TextFlags Alignment;

	public readonly BindMode WidthMode;

	public readonly Rect Bounds;

	public readonly BindMode HeightMode;

	public readonly Margin OuterMargin;

	public readonly Size2 Gap;

	public readonly Margin InnerPadding;

	public readonly BindMode Overflow;

	public readonly Size2 Offset;

	/// <summary>
	/// Bit flags recording which properties were set explicitly: 1 alignment, 2 WidthMode, 4
	/// Bounds, 8 HeightMode, 0x10 OuterMargin, 0x20 Gap, 0x40 InnerPadding, 0x80 Overflow, 0x100
	/// Offset. Merge reads these bits.
	/// </summary>
	private readonly int setMask;
}
