/// <summary>
/// Shows a localized text label that can stand for a target component. When the target's Visibility
/// isn't Active, the label reports that state as its own. A click on an active label opens the
/// target, and the label is drawn in the foreground color while hovered if the target can be
/// captured.
/// </summary>
internal sealed class LabelView : TextWidget
{
	private GuiComponent target;

	private string displayText;

	public override ResultKind Visibility
	{
		get
		{
			if (target != null)
			{
				// Any non-Active state of the target overrides the label's own visibility.
				ResultKind state = target.Visibility;
				if (state != ResultKind.Active)
				{
					return state;
				}
			}
			return base.Visibility;
		}
		set
		{
			base.Visibility = value;
		}
	}

	public override StyleSelector Theme => LabelKind;

	public LabelView(string text = null, GuiComponent target = null)
	{
		this.target = target;
		Text = text;
	}

	protected override bool HandleFocusInput(ShaderOperand input)
	{
		if (target != null && input.IsSlot(SearchDirection.Click, CodeFlags.None) && Visibility == ResultKind.Active)
		{
			target.Open();
			return true;
		}
		return base.HandleFocusInput(input);
	}

	protected override void ReleaseResources()
	{
		target = null;
		displayText = null;
		base.ReleaseResources();
	}

	protected override void Draw(RenderContext context)
	{
		if (!StringUtil.IsBlank(displayText))
		{
			context.DrawText(primaryBuffer, displayText, baseSize.Left, TextTop, (target != null && target.IsCapturable && Visibility == ResultKind.Active && IsEffectivelyHovered) ? renderState.Foreground : renderState.Text, TextFlags.Left | TextFlags.Top);
		}
	}

	protected override void BuildRenderTargets()
	{
		base.BuildRenderTargets();
		RefreshText();
	}

	protected override void OnTextChanged()
	{
		RefreshText();
	}

	private void RefreshText()
	{
		// Rebuilt on text change and in BuildRenderTargets, so a change of language is picked up
		// as styles rebuild.
		displayText = Localize(Text);
	}

	public static readonly StyleSelector LabelKind = new StyleSelector("LabelView");
}
