/*
 * A scroll bar with a back button, a forward button, a track and a thumb, which drives an
 * ICounterSet. The vertical bar moves target.Maximum and the horizontal bar moves target.Current,
 * both through ScrollBy. OnBoundsChanged lays out the buttons and track and chooses which corners
 * to round, using the parent's Origin. UpdateThumb recomputes the thumb from the target's content
 * and view sizes before input and drawing, so it follows scrolling done elsewhere. The bar becomes
 * Active whenever the content exceeds the view, and otherwise falls back to DisplayState.
 */
using System;

internal sealed class ScrollBar : GuiComponent
{
	private Rect track;

	private Rect forwardButton;

	private Rect thumb;

	private Rect backButton;

	private BorderFlags forwardCorners;

	private BorderFlags backCorners;

	private BorderFlags trackCorners;

	private int radius;

	/// <summary>
	/// Remainder of the scaled drag kept between moves, so small pointer movements still add up to
	/// scrolling.
	/// </summary>
	private int dragRemainder;

	/// <summary>
	/// Keeps a drag going after the pointer leaves the thumb, until the primary button is released.
	/// </summary>
	private bool dragging;

	private ResultKind displayState;

	private ICounterSet target;

	private readonly bool vertical;

	public ResultKind DisplayState
	{
		set
		{
			if (value != displayState)
			{
				displayState = value;
				MarkDirty();
			}
		}
	}

	public override StyleSelector Theme => ScrollBarKind;

	public ScrollBar(ICounterSet target, BindMode orientation)
	{
		this.target = target;
		track = Rect.Empty;
		forwardButton = Rect.Empty;
		thumb = Rect.Empty;
		backButton = Rect.Empty;
		vertical = orientation == BindMode.Vertical;
		displayState = ResultKind.Inactive;
	}

	public override bool Contains(float elapsed)
	{
		UpdateVisibility();
		return base.Contains(elapsed);
	}

	protected override Size2 ComputePosition()
	{
		// The bar is never smaller than 20 by 20.
		return base.ComputePosition().Max(20, 20);
	}

	protected override bool HandleFocusInput(ShaderOperand input)
	{
		UpdateThumb();
		if (input.IsSlotKind(SearchDirection.Click))
		{
			target.Open();
			Size2 position = input.Position;
			int step = target.ScrollStep;
			if (backButton.Contains(position))
			{
				ScrollBy(-step);
				return true;
			}
			if (forwardButton.Contains(position))
			{
				ScrollBy(step);
				return true;
			}
			if (track.Contains(position) && !thumb.Contains(position))
			{
				// A track click pages by the view size less one step, toward the side of the thumb
				// that was clicked.
				if (vertical ? (position.Y < thumb.Top) : (position.X < thumb.Left))
				{
					ScrollBy(step - (vertical ? target.ViewHeight : target.ViewWidth));
				}
				else
				{
					ScrollBy((vertical ? target.ViewHeight : target.ViewWidth) - step);
				}
				return true;
			}
		}
		if (input.Kind == ProcessingStage.PointerMove && (input.Flags & CodeFlags.PrimaryButton) != 0 && (dragging || thumb.Contains(input.Position)))
		{
			target.Open();
			dragging = true;
			int scaledDelta;
			int freeTrack;
			if (vertical)
			{
				// Converts pointer movement to content units: with a delta of 1, a content excess
				// of 300 and 36 px of free track, moves scroll 8, then 8, then 9, as the remainder
				// goes 12, 24, 0.
				scaledDelta = dragRemainder + input.Delta.Y * (target.ContentHeight - target.ViewHeight);
				freeTrack = track.Height - thumb.Height;
			}
			else
			{
				scaledDelta = dragRemainder + input.Delta.X * (target.ContentWidth - target.ViewWidth);
				freeTrack = track.Width - thumb.Width;
			}
			if (scaledDelta != 0 && freeTrack != 0)
			{
				dragRemainder = scaledDelta % freeTrack;
				ScrollBy(scaledDelta / freeTrack);
			}
			return true;
		}
		if ((input.Flags & CodeFlags.PrimaryButton) == 0)
		{
			dragging = false;
		}
		return base.HandleFocusInput(input);
	}

	protected override void ReleaseResources()
	{
		target = null;
		base.ReleaseResources();
	}

	protected override void Draw(RenderContext context)
	{
		// Icons are highlighted while the bar animates.
		long iconColor = (IsAnimating ? renderState.Highlight : renderState.Text);
		context.FillRect(backButton, radius, renderState.Surface, renderState.Background, backCorners);
		Palette.DrawImage(context, (Drawable)context.Icons.Resolve(vertical ? IconId.ArrowUp : IconId.ArrowLeft, null), backButton.Center, iconColor, renderState.Background, TextFlags.None);
		context.FillRect(forwardButton, radius, renderState.Surface, renderState.Background, forwardCorners);
		Palette.DrawImage(context, (Drawable)context.Icons.Resolve(vertical ? IconId.ArrowDown : IconId.ArrowRight, null), forwardButton.Center, iconColor, renderState.Background, TextFlags.None);
		context.FillRect(track, radius, PackedColor.Multiply(renderState.Surface, -9187061764859101185L), renderState.Outline, trackCorners);
		// The thumb is recomputed just before drawing, so it reflects the target's current scroll.
		UpdateThumb();
		context.FillRect(thumb, radius, renderState.Surface, renderState.Background, trackCorners);
		Palette.DrawImage(context, (Drawable)context.Icons.Resolve(vertical ? IconId.GripVertical : IconId.GripHorizontal, null), thumb.Center, iconColor, renderState.Background, TextFlags.None);
	}

	protected override void OnBoundsChanged()
	{
		Pair<BorderFlags, int> origin = parent.Origin;
		TextFlags flags = PositionMatchFlags;
		// Corners are rounded only where this bar touches the parent's rounded corners; bits 1, 2,
		// 4 and 8 are top-left, top-right, bottom-left and bottom-right.
		int sharedCorners = (int)BoundsMatchFlags & (int)origin.First;
		radius = origin.Second;
		bool roundTopLeft = (sharedCorners & 1) != 0;
		bool roundTopRight = (sharedCorners & 2) != 0;
		bool roundBottomLeft = (sharedCorners & 4) != 0;
		bool roundBottomRight = (sharedCorners & 8) != 0;
		// An edge not aligned with the parent's matching edge gets rounded corners of its own.
		bool offLeft = (flags & TextFlags.Left) == 0;
		bool offRight = (flags & TextFlags.Right) == 0;
		bool offTop = (flags & TextFlags.Top) == 0;
		bool offBottom = (flags & TextFlags.Bottom) == 0;
		if (vertical)
		{
			backButton = Rect.Create(0, 0, Width, Width);
			forwardButton = Rect.Create(0, Height - Width, Width, Width);
			// For example, with Width 20 and Height 100, the buttons sit at y 0 and 80, and the
			// track runs from 22 and is 56 tall, leaving 2 px gaps.
			track = Rect.Create(0, Width + 2, Width, MathUtil.Max(0, Height - Width * 2 - 4));
			backCorners = (BorderFlags)((((roundTopLeft || (offTop && offLeft)) ? 1 : 0) | ((roundTopRight || (offTop && offRight)) ? 2 : 0) | (offLeft ? 4 : 0) | (offRight ? 8 : 0)));
			forwardCorners = (BorderFlags)(((offLeft ? 1 : 0) | (offRight ? 2 : 0) | ((roundBottomLeft || (offBottom && offLeft)) ? 4 : 0) | ((roundBottomRight || (offBottom && offRight)) ? 8 : 0)));
			trackCorners = (BorderFlags)((offLeft ? 5 : 0) | (offRight ? 10 : 0));
		}
		else
		{
			backButton = Rect.Create(0, 0, Height, Height);
			forwardButton = Rect.Create(Width - Height, 0, Height, Height);
			track = Rect.Create(Height + 2, 0, MathUtil.Max(0, Width - Height * 2 - 4), Height);
			backCorners = (BorderFlags)((((roundTopLeft || (offTop && offLeft)) ? 1 : 0) | ((roundBottomLeft || (offBottom && offLeft)) ? 4 : 0) | (offTop ? 2 : 0) | (offBottom ? 8 : 0)));
			forwardCorners = (BorderFlags)(((offTop ? 1 : 0) | (offBottom ? 4 : 0) | ((roundTopRight || (offTop && offRight)) ? 2 : 0) | ((roundBottomRight || (offBottom && offRight)) ? 8 : 0)));
			trackCorners = (BorderFlags)((offTop ? 3 : 0) | (offBottom ? 12 : 0));
		}
		UpdateThumb();
	}

	internal override GuiComponent FocusedChild => target as GuiComponent;

	private void UpdateVisibility()
	{
		// Content larger than a nonzero view forces Active; otherwise the state set through
		// DisplayState applies.
		ResultKind state = displayState;
		if (vertical)
		{
			if (target.ViewHeight > 0 && target.ContentHeight > target.ViewHeight)
			{
				state = ResultKind.Active;
			}
		}
		else if (target.ViewWidth > 0 && target.ContentWidth > target.ViewWidth)
		{
			state = ResultKind.Active;
		}
		Visibility = state;
	}

	private void UpdateThumb()
	{
		int thumbLength;
		int thumbOffset;
		if (vertical)
		{
			// The thumb is scaled by view over content and is never shorter than the bar is thick:
			// a 56 px track with view 100 and content 400 gives 14, raised to 20.
			thumbLength = MathUtil.Max(track.Width, MathUtil.SafeDivide(track.Height * target.ViewHeight, target.ContentHeight, 0));
			// The offset maps the scroll position over the free track; the divisor is zero when
			// content fits the view, which SafeDivide is called with 0 as its third argument to
			// handle.
			thumbOffset = MathUtil.SafeDivide(target.Maximum * (track.Height - thumbLength), target.ContentHeight - target.ViewHeight, 0);
			thumb = Rect.Create(0, track.Top + thumbOffset, Width, thumbLength);
		}
		else
		{
			thumbLength = MathUtil.Max(track.Height, MathUtil.SafeDivide(track.Width * target.ViewWidth, target.ContentWidth, 0));
			thumbOffset = MathUtil.SafeDivide(target.Current * (track.Width - thumbLength), target.ContentWidth - target.ViewWidth, 0);
			thumb = Rect.Create(track.Left + thumbOffset, 0, thumbLength, Height);
		}
	}

	private void ScrollBy(int amount)
	{
		if (vertical)
		{
			target.Maximum += amount;
		}
		else
		{
			target.Current += amount;
		}
	}

	public static readonly StyleSelector ScrollBarKind = new StyleSelector("ScrollBar");
}
