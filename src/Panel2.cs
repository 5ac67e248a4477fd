/*
 * A captioned panel that can be collapsed, with an inner content panel and two scroll bars
 * arranged in a grid. Adding and removing children is forwarded to content, so the constructor
 * uses base.AddChild for its own parts. IsOn is the collapsed flag: setting it hides content and
 * requests a layout pass, and in a radio group UpdateGroup collapses every other member.
 * BuildRenderTargets reads border, shadow and header sizes. OnBoundsChanged derives contentRect
 * from them, and Draw, CreateGeometry and HandleFocusInput all rely on that rectangle.
 */
using System;

internal sealed class Panel2 : Panel, ITaggedText
{
	/// <summary>
	/// Shared list of panels where at most one stays expanded; the setter moves this panel between
	/// lists and then applies the rule.
	/// </summary>
	private TrackedList<Panel2> radioGroup;

	private ContentLayout layout;

	private Rect contentRect;

	private bool collapsed;

	private bool selectable;

	private Panel content;

	private bool hasCaption;

	private string captionText;

	private int innerHeight;

	private int innerWidth;

	/// <summary>
	/// Set when a panel expands; the next OnBoundsChanged passes the new bounds to
	/// FocusManager.Offset once.
	/// </summary>
	private bool revealPending;

	private BorderSpec border;

	private int inset;

	private int headerHeight;

	private ShadowSpec shadow;

	private string caption;

	public TrackedList<Panel2> RadioGroup
	{
		set
		{
			if (radioGroup == value)
			{
				return;
			}
			if (radioGroup != null)
			{
				radioGroup.Remove(this);
			}
			radioGroup = value;
			if (radioGroup != null)
			{
				radioGroup.Add(this);
			}
			UpdateGroup();
		}
	}

	public override Rect Bounds2 => contentRect;

	/// <summary>
	/// Gives child scroll bars the corners to round, which are only the bottom ones under a
	/// caption, and a radius reduced by the border thickness, never below 0.
	/// </summary>
	public override Pair<BorderFlags, int> Origin => Pair<BorderFlags, int>.Create(hasCaption ? (BorderFlags.BottomLeft | BorderFlags.BottomRight) : BorderFlags.All, MathUtil.Max(0, border.Radius - border.Thickness));

	public bool IsOn
	{
		get
		{
			return collapsed;
		}
		set
		{
			// A panel that can't be selected can never be collapsed.
			if (!selectable)
			{
				value = false;
			}
			if (collapsed != value)
			{
				collapsed = value;
				ResultKind state;
				if (collapsed)
				{
					state = ResultKind.Inactive;
					// Collapsing hides content and closes this panel; expanding gives content the
					// panel's own visibility back.
					Close();
				}
				else
				{
					state = Visibility;
				}
				content.Visibility = state;
				RaiseChanged(CaseKind.Layout);
				UpdateGroup();
			}
		}
	}

	public bool Selectable
	{
		set
		{
			if (selectable != value)
			{
				selectable = value;
				if (collapsed)
				{
					IsOn = false;
				}
			}
		}
	}

	public override IReadOnlyList<GuiComponent> Children2 => content.Children2;

	public override BindMode Foreground
	{
		get
		{
			if (!collapsed)
			{
				return base.Foreground;
			}
			// Dropping the vertical binding lets a collapsed panel shrink to its header.
			return base.Foreground & ~BindMode.Vertical;
		}
		set
		{
			base.Foreground = value;
		}
	}

	public override StyleSelector Theme => PanelKind;

	public string Caption
	{
		get
		{
			return caption;
		}
		set
		{
			string text = StringUtil.OrDefault(value, "");
			if (!text.Equals(caption))
			{
				caption = text;
				hasCaption = !StringUtil.IsNullOrEmpty(caption);
				RaiseChanged(CaseKind.Layout);
				RefreshCaption();
			}
		}
	}

	public Panel2(string caption = null, bool selectable = true)
	{
		this.selectable = selectable;
		Caption = StringUtil.OrDefault(caption, "");
		contentRect = Rect.Empty;
		border = BorderSpec.Default;
		shadow = ShadowSpec.Default;
		layout = new ContentLayout();
		layout.Reversed = true;
		Panel panel = (content = new Panel());
		// Content fills grid cell (0,0) and grows both ways; the vertical bar takes cell (1,0) and
		// the horizontal bar takes (0,1).
		Constraint constraint = Constraint.Cell(0, 0, 1, 1).Grow();
		constraint = constraint.WithStretch(BindMode.Both);
		constraint = constraint.WithAlignment(BindMode.Both);
		base.AddChild(panel, constraint.WithExpand(BindMode.Both));
		base.AddChild(new ScrollBar(content, BindMode.Vertical), Constraint.Cell(1, 0, 1, 1));
		base.AddChild(new ScrollBar(content, BindMode.Horizontal), Constraint.Cell(0, 1, 1, 1));
	}

	public override void AddChild(GuiComponent child)
	{
		content.AddChild(child);
	}

	public override void AddChild(GuiComponent child, Constraint constraint)
	{
		content.AddChild(child, constraint);
	}

	public override bool HasVisibleChildren(bool value)
	{
		return content.HasVisibleChildren(value);
	}

	public override void RemoveChild(GuiComponent child)
	{
		content.RemoveChild(child);
	}

	protected override void RegisterForUpdate()
	{
		if (selectable)
		{
			// A visible panel is toggled, and an invisible one always ends expanded; on expanding,
			// ancestor panels are expanded too.
			IsOn = !IsOn && IsVisible;
			if (!IsOn)
			{
				ExpandOutermostPanel();
				revealPending = true;
			}
		}
	}

	protected override Margin CreateGeometry()
	{
		Margin result = base.CreateGeometry();
		if (HasVisibleChildren(true))
		{
			// Visible children add the inset on every side, plus the shadow offset on the last two
			// values.
			result = result.Add(inset, inset, inset + shadow.Offset, inset + shadow.Offset);
		}
		if (hasCaption)
		{
			result = result.Add(inset + headerHeight, 0, 0, 0);
		}
		return result;
	}

	protected override Size2 ComputePosition()
	{
		Size2 result = base.ComputePosition();
		// The icon shows a radio mark in a group and a chevron otherwise, and a bullet when the
		// panel can't be selected.
		layout.Icon = (IComparableKey)(selectable ? (collapsed ? ((radioGroup != null) ? IconId.RadioUnchecked : IconId.ChevronRight) : ((radioGroup != null) ? IconId.RadioChecked : IconId.ChevronDown)) : IconId.Bullet);
		layout.Title = captionText;
		layout.Text = (InputFilter.IsEmpty ? null : InputFilter.ToString());
		// A collapsed panel starts from zero height, then is raised to fit the header label plus
		// insets and shadow.
		result = (collapsed ? new Size2(result.X, 0) : result);
		result = result.Max(layout.LabelBounds.X + inset * 2 + shadow.Offset, layout.LabelBounds.Y + inset * 2 + shadow.Offset);
		return result;
	}

	protected override bool HandleFocusInput(ShaderOperand input)
	{
		bool handled = false;
		// Only a click above contentRect, on the header, toggles the panel.
		if (selectable && hasCaption && input.IsSlot(SearchDirection.Click, CodeFlags.None) && input.Position.Y < contentRect.Top)
		{
			IsOn = !IsOn;
			if (!IsOn)
			{
				revealPending = true;
			}
			handled = true;
		}
		handled |= base.HandleFocusInput(input);
		if (handled)
		{
			return true;
		}
		if (Host == null)
		{
			return false;
		}
		if (selectable && hasCaption && input.IsSlot(SearchDirection.SecondaryClick, CodeFlags.None))
		{
			IsOn = !IsOn;
			if (!IsOn)
			{
				revealPending = true;
			}
			handled = true;
		}
		// Input left unhandled goes to content, shifted into its coordinates and marked as
		// forwarded.
		if (content.DispatchInput(input.IsAt(content.Bounds.Location.Negate()), false, CodeFlags.Forwarded))
		{
			handled = true;
		}
		return handled;
	}

	protected override void ReleaseResources()
	{
		if (radioGroup != null)
		{
			radioGroup.Remove(this);
			radioGroup = null;
		}
		caption = null;
		content = null;
		layout = null;
		captionText = null;
		base.ReleaseResources();
	}

	protected override void Draw(RenderContext context)
	{
		if (shadow.Offset > 0)
		{
			// The shadow is the same rounded box, shifted by the shadow offset.
			context.FillRect(shadow.Offset, shadow.Offset, innerWidth, innerHeight, border.Radius, PackedColor.Multiply(shadow.BlurColor, 4629981891913580543L), shadow.BlurColor, BorderFlags.All);
		}
		context.FillRect(0, 0, innerWidth, innerHeight, border.Radius, (collapsed && selectable && IsEffectivelyHovered) ? renderState.Highlight : renderState.Surface, selectable ? renderState.Frame : renderState.SurfaceRaised, BorderFlags.All);
		if (!contentRect.IsEmpty)
		{
			// The content frame sits 1 px outside contentRect and matches the rounded corners that
			// Origin reports.
			context.FillRect(contentRect.Inflate(1, 1, 1, 1), border.Radius - inset, renderState.Surface, renderState.Outline, hasCaption ? (BorderFlags.BottomLeft | BorderFlags.BottomRight) : BorderFlags.All);
		}
		if (hasCaption)
		{
			if (selectable)
			{
				if (!InputFilter.IsEmpty)
				{
					DrawTextSecondary(layout.Text, layout.IconPosition.X + inset, layout.IconPosition.Y + inset, TextFlags.Left | TextFlags.Top);
				}
			}
			Palette.DrawText(context, primaryBuffer, layout.Title, layout.TextPosition.X + inset, layout.TextPosition.Y + inset, renderState.Text, selectable ? renderState.Frame : renderState.SurfaceRaised, TextFlags.Left | TextFlags.Top);
			// The arrow color is the accent when topmost, the foreground while animating, and
			// otherwise depends on the collapsed state.
			long arrowColor = (selectable ? (IsTopmost ? renderState.Accent : (IsAnimating ? renderState.Foreground : (collapsed ? renderState.Overlay : renderState.Background))) : renderState.Background);
			Palette.DrawFrame(context, (Drawable)context.Icons.Resolve(layout.Icon, null), layout.ArrowPosition.X + inset, layout.ArrowPosition.Y + inset, arrowColor, renderState.Frame, TextFlags.Left | TextFlags.Top);
		}
		if (context.PushClip(contentRect))
		{
			base.Draw(context);
		}
		context.PopClip();
	}

	protected override void BuildRenderTargets()
	{
		base.BuildRenderTargets();
		border = StyleProperties.Border.Get(this);
		shadow = StyleProperties.Shadow.Get(this);
		inset = MathUtil.Max(1, border.Thickness);
		// The header fits one line plus twice the measured padding; layout.Width takes this header
		// height.
		headerHeight = primaryBuffer.LineHeight + 2 * TextMeasure.Measure(primaryBuffer);
		layout.ApplyStyle(this);
		layout.Width = headerHeight;
		RefreshCaption();
	}

	protected override void OnBoundsChanged()
	{
		innerWidth = Width - shadow.Offset;
		innerHeight = Height - shadow.Offset;
		int left = inset;
		int top = inset;
		layout.Height = MathUtil.Max(0, innerWidth - 2 * inset);
		if (hasCaption)
		{
			top += inset + headerHeight;
		}
		// For example, with Width 200, shadow 4, inset 2 and header 20 under a caption, innerWidth
		// is 196 and contentRect starts at (2,24) and is 192 wide.
		contentRect = Rect.Create(left, top, innerWidth - left - inset, innerHeight - top - inset);
		if (revealPending)
		{
			revealPending = false;
			if (parent != null)
			{
				FocusManager.Offset((ICounterSet)parent, Bounds);
			}
		}
	}

	private void UpdateGroup()
	{
		// Only a panel that is expanded and in a group collapses the others; their own UpdateGroup
		// calls then return at once, since they are collapsed.
		if (radioGroup == null || collapsed)
		{
			return;
		}
		foreach (Panel2 item in radioGroup)
		{
			if (item != this)
			{
				item.IsOn = true;
			}
		}
	}

	/// <summary>
	/// Walks the whole parent chain and expands every Panel2 found, keeping the last one, which is
	/// the outermost.
	/// </summary>
	private void ExpandOutermostPanel()
	{
		Panel panel = parent;
		Panel2 outermost = null;
		while (panel != null)
		{
			if (panel is Panel2)
			{
				outermost = (Panel2)panel;
				outermost.IsOn = false;
			}
			panel = panel.parent;
		}
		if (outermost != null)
		{
			outermost.IsOn = false;
		}
	}

	private void RefreshCaption()
	{
		captionText = Localize(caption);
	}

	public static readonly StyleSelector PanelKind = new StyleSelector("Panel");
}
