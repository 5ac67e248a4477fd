using System;

/// <summary>
/// A scroll bar for a target that exposes counters. Clicking an arrow scrolls one step, clicking
/// the track scrolls a page less one step, and dragging the thumb scrolls proportionally.
/// </summary>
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

	private int dragRemainder;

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

	/// <summary>
	/// The bar is never smaller than 20 on either axis.
	/// </summary>
	protected override Size2 ComputePosition()
	{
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
				if (vertical ? (position.Y < thumb.Top) : (position.X < thumb.Left))
				{
					// Paging keeps one step of overlap, e.g. a view height of 100 with a step of
					// 10 scrolls by 90.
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
			int num;
			int num2;
			if (vertical)
			{
				// The pointer delta is scaled by the scrollable range and divided by the free
				// track length. The remainder carries over so slow drags still add up, e.g. a
				// range of 300 over a free track of 200 makes 2 pixels scroll 3.
				num = dragRemainder + input.Delta.Y * (target.ContentHeight - target.ViewHeight);
				num2 = track.Height - thumb.Height;
			}
			else
			{
				num = dragRemainder + input.Delta.X * (target.ContentWidth - target.ViewWidth);
				num2 = track.Width - thumb.Width;
			}
			if (num != 0 && num2 != 0)
			{
				dragRemainder = num % num2;
				ScrollBy(num / num2);
			}
			return true;
		}
		// Releasing the primary button ends the drag, so later moves over the track do not scroll.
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
		long num = (IsAnimating ? renderState.Highlight : renderState.Text);
		context.FillRect(backButton, radius, renderState.Surface, renderState.Background, backCorners);
		Palette.DrawImage(context, (Drawable)context.Icons.Resolve(vertical ? IconId.ArrowUp : IconId.ArrowLeft, null), backButton.Center, num, renderState.Background, TextFlags.None);
		context.FillRect(forwardButton, radius, renderState.Surface, renderState.Background, forwardCorners);
		Palette.DrawImage(context, (Drawable)context.Icons.Resolve(vertical ? IconId.ArrowDown : IconId.ArrowRight, null), forwardButton.Center, num, renderState.Background, TextFlags.None);
		context.FillRect(track, radius, PackedColor.Multiply(renderState.Surface, -9187061764859101185L), renderState.Outline, trackCorners);
		UpdateThumb();
		context.FillRect(thumb, radius, renderState.Surface, renderState.Background, trackCorners);
		Palette.DrawImage(context, (Drawable)context.Icons.Resolve(vertical ? IconId.GripVertical : IconId.GripHorizontal, null), thumb.Center, num, renderState.Background, TextFlags.None);
	}

	protected override void OnBoundsChanged()
	{
		Pair<BorderFlags, int> origin = parent.Origin;
		TextFlags flags = PositionMatchFlags;
		// Only the corners that the parent rounds and this bar actually touches are rounded,
		// taking the radius from the parent's Origin.
		int num = (int)BoundsMatchFlags & (int)origin.First;
		radius = origin.Second;
		bool flag = (num & 1) != 0;
		bool flag2 = (num & 2) != 0;
		bool flag3 = (num & 4) != 0;
		bool flag4 = (num & 8) != 0;
		bool num2 = (flags & TextFlags.Left) == 0;
		bool flag5 = (flags & TextFlags.Right) == 0;
		bool flag6 = (flags & TextFlags.Top) == 0;
		bool flag7 = (flags & TextFlags.Bottom) == 0;
		if (vertical)
		{
			backButton = Rect.Create(0, 0, Width, Width);
			forwardButton = Rect.Create(0, Height - Width, Width, Width);
			// The track sits between the square arrow buttons with a 2-column gap at each end, and
			// it is clamped to a length of 0 or more.
			track = Rect.Create(0, Width + 2, Width, MathUtil.Max(0, Height - Width * 2 - 4));
			backCorners = (BorderFlags)((((flag || (flag6 && num2)) ? 1 : 0) | ((flag2 || (flag6 && flag5)) ? 2 : 0) | (num2 ? 4 : 0) | (flag5 ? 8 : 0)));
			forwardCorners = (BorderFlags)(((num2 ? 1 : 0) | (flag5 ? 2 : 0) | ((flag3 || (flag7 && num2)) ? 4 : 0) | ((flag4 || (flag7 && flag5)) ? 8 : 0)));
			trackCorners = (BorderFlags)((num2 ? 5 : 0) | (flag5 ? 10 : 0));
		}
		else
		{
			backButton = Rect.Create(0, 0, Height, Height);
			forwardButton = Rect.Create(Width - Height, 0, Height, Height);
			track = Rect.Create(Height + 2, 0, MathUtil.Max(0, Width - Height * 2 - 4), Height);
			backCorners = (BorderFlags)((((flag || (flag6 && num2)) ? 1 : 0) | ((flag3 || (flag7 && num2)) ? 4 : 0) | (flag6 ? 2 : 0) | (flag7 ? 8 : 0)));
			forwardCorners = (BorderFlags)(((flag6 ? 1 : 0) | (flag7 ? 4 : 0) | ((flag2 || (flag6 && flag5)) ? 2 : 0) | ((flag4 || (flag7 && flag5)) ? 8 : 0)));
			trackCorners = (BorderFlags)((flag6 ? 3 : 0) | (flag7 ? 12 : 0));
		}
		UpdateThumb();
	}

	internal override GuiComponent FocusedChild => target as GuiComponent;

	/// <summary>
	/// Shown only when the content exceeds a non-empty view. Otherwise it falls back to the
	/// DisplayState that was set.
	/// </summary>
	private void UpdateVisibility()
	{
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
		int num;
		int num2;
		if (vertical)
		{
			// The thumb length is proportional to view over content but never shorter than the bar
			// is thick. SafeDivide yields 0 when the divisor is zero.
			num = MathUtil.Max(track.Width, MathUtil.SafeDivide(track.Height * target.ViewHeight, target.ContentHeight, 0));
			num2 = MathUtil.SafeDivide(target.Maximum * (track.Height - num), target.ContentHeight - target.ViewHeight, 0);
			thumb = Rect.Create(0, track.Top + num2, Width, num);
		}
		else
		{
			num = MathUtil.Max(track.Height, MathUtil.SafeDivide(track.Width * target.ViewWidth, target.ContentWidth, 0));
			num2 = MathUtil.SafeDivide(target.Current * (track.Width - num), target.ContentWidth - target.ViewWidth, 0);
			thumb = Rect.Create(track.Left + num2, 0, num, Height);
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
