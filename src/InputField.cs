/*
 * A single-line text widget with a caret, a selection, clipboard shortcuts and horizontal
 * scrolling. EditMode sets whether the text can be edited and whether the field can be captured at
 * all. Key and pointer input change caretIndex and the selection range through MoveCaretTo,
 * SelectTo, SelectRange and the SelectedText setter. Each of those paths asks EnsureCaretVisible
 * for a scroll offset, which Contains applies on the next elapsed-time update. Draw then places
 * the text, highlight and caret using textOrigin, which CaretIndexAt reuses to map pointer x
 * positions back to character indices.
 */
using System;

internal partial class InputField : TextWidget
{
	/// <summary>
	/// Character index of the caret, from 0 to Text.Length; OnTextChanged clamps it when the text
	/// shrinks.
	/// </summary>
	private int caretIndex;

	private bool caretHidden;

	private float blinkTime;

	private bool editable;

	/// <summary>
	/// Localized form of placeholder, rebuilt by RefreshPlaceholder and drawn only while Text is
	/// empty.
	/// </summary>
	private string placeholderText;

	/// <summary>
	/// Scroll offset queued by EnsureCaretVisible and applied by Contains; -1 means nothing is
	/// queued.
	/// </summary>
	private int pendingScroll;

	/// <summary>
	/// Taken from input.HasFlagTwo on each input; when true, Left, Right, Home and End grow the
	/// selection instead of collapsing it.
	/// </summary>
	private bool extendSelection;

	private int selectionEnd;

	/// <summary>
	/// The selection is the range from selectionStart up to but not including selectionEnd; equal
	/// values mean no selection, which is what HasSelection tests.
	/// </summary>
	private int selectionStart;

	/// <summary>
	/// Holds only the Left and Right bits of the style alignment; Draw ignores it and aligns left
	/// while the field is edited with focus.
	/// </summary>
	private TextFlags textAlignment;

	/// <summary>
	/// Top-left of the text as placed by the last Draw; CaretIndexAt depends on it, so it stays
	/// zero until the first draw.
	/// </summary>
	private Size2 textOrigin;

	private string placeholder;

	public int CaretPosition
	{
		get
		{
			return caretIndex;
		}
	}

	/// <summary>
	/// -1 means the field can't be captured, 0 means captured read-only, 1 means editable; the
	/// setter maps any positive value to editable and any negative one to not capturable.
	/// </summary>
	public int EditMode
	{
		get
		{
			if (!IsCapturable)
			{
				return -1;
			}
			return (editable ? 1 : 0);
		}
		set
		{
			editable = value > 0;
			IsCapturable = value >= 0;
		}
	}

	public bool HasSelection
	{
		get
		{
			return selectionStart < selectionEnd;
		}
	}

	public override bool IsAnimating
	{
		get
		{
			if (IsCapturable)
			{
				return base.IsAnimating;
			}
			return false;
		}
	}

	public string SelectedText
	{
		get
		{
			if (selectionStart >= selectionEnd)
			{
				return "";
			}
			return Text.Substring(selectionStart, selectionEnd - selectionStart);
		}
		set
		{
			// Null or blank input deletes the selection; other input replaces it and leaves the
			// caret after it, so "hello" with [1,3) set to "XYZ" becomes "hXYZlo" with the caret
			// at 4.
			if (StringUtil.IsBlank(value))
			{
				Text = TextBuilder.Concat(Text.Substring(0, selectionStart), Text.Substring(selectionEnd));
				caretIndex = (selectionEnd = selectionStart);
			}
			else
			{
				Text = TextBuilder.ConcatThree(Text.Substring(0, selectionStart), value, Text.Substring(selectionEnd));
				caretIndex = (selectionEnd = (selectionStart += value.Length));
			}
			ResetBlink();
			EnsureCaretVisible();
		}
	}

	public override StyleSelector Theme => InputKind;

	public InputField(int editMode = 1, string hint = null)
	{
		Hint = hint;
		EditMode = editMode;
		textOrigin = Size2.Zero;
	}

	public void CollapseSelection()
	{
		selectionStart = (selectionEnd = caretIndex);
		ResetBlink();
	}

	/// <summary>
	/// The index is clamped to the text first; with extend, the end opposite the caret is kept as
	/// the anchor.
	/// </summary>
	public void MoveCaretTo(int index, bool extend = false)
	{
		index = MathUtil.Clamp(index, 0, Text.Length);
		if (extend)
		{
			if (index > caretIndex)
			{
				// For example, with selection [2,5) and the caret at 2, moving to 7 gives [5,7),
				// while moving to 3 gives [3,5).
				if (index > selectionEnd)
				{
					if (caretIndex == selectionStart)
					{
						selectionStart = selectionEnd;
					}
					selectionEnd = index;
				}
				else
				{
					selectionStart = index;
				}
			}
			else if (index < caretIndex)
			{
				if (index < selectionStart)
				{
					if (caretIndex == selectionEnd)
					{
						selectionEnd = selectionStart;
					}
					selectionStart = index;
				}
				else
				{
					selectionEnd = index;
				}
			}
			caretIndex = index;
		}
		else
		{
			// Without extend, the selection collapses onto the new caret.
			caretIndex = index;
			selectionStart = (selectionEnd = CaretPosition);
		}
		ResetBlink();
		EnsureCaretVisible();
	}

	/// <summary>
	/// The defaults select all text; the caret, blink and scroll are left unchanged.
	/// </summary>
	public virtual void SelectRange(int from = 0, int to = int.MaxValue)
	{
		selectionStart = MathUtil.Clamp(MathUtil.Min(from, to), 0, Text.Length);
		selectionEnd = MathUtil.Clamp(MathUtil.Max(from, to), 0, Text.Length);
	}

	public override bool Contains(float elapsed)
	{
		bool result = base.Contains(elapsed);
		if (!IsTopmost)
		{
			return result;
		}
		blinkTime += elapsed;
		// The caret is hidden for the second half of each 0.6 second cycle, so it alternates
		// here. ResetBlink restarts the cycle with the caret shown.
		bool blinkOff = (blinkTime % 0.6f) > 0.3f;
		// While topmost, the base result is replaced: true means the caret visibility flipped or a
		// queued scroll was applied.
		result = caretHidden != blinkOff;
		caretHidden = blinkOff;
		if (pendingScroll >= 0)
		{
			ScrollX = pendingScroll;
			pendingScroll = -1;
			result = true;
		}
		return result;
	}

	protected override int ComputeZOrder()
	{
		return base.ComputeZOrder() + 1;
	}

	protected override Size2 ComputePosition()
	{
		Size2 result = base.ComputePosition();
		// TextTop is bumped on every layout pass, and 14 px is reserved for the edit icon that
		// Draw paints when editing.
		TextTop++;
		return result.Add((EditMode > 0) ? 14 : 0, 2);
	}

	/// <summary>
	/// Each input restarts the blink. Enter closes the field, and Escape first only collapses an
	/// existing selection.
	/// </summary>
	protected override bool TryHandleInput(ShaderOperand input)
	{
		ResetBlink();
		bool editing = EditMode > 0;
		if (editing)
		{
			if (input.IsRegister(KeyCode.Enter, CodeFlags.None))
			{
				Close();
				return true;
			}
			if (input.IsRegister(KeyCode.Escape, CodeFlags.None))
			{
				if (HasSelection)
				{
					CollapseSelection();
					return true;
				}
				Close();
				return true;
			}
			if (input.Kind == ProcessingStage.CharInput)
			{
				// A typed character replaces the selection, and the caret lands just after it.
				Text = TextBuilder.ConcatWithCharBetween(Text.Substring(0, selectionStart), input.Character, Text.Substring(selectionEnd));
				caretIndex = selectionEnd = ++selectionStart;
				EnsureCaretVisible();
				return true;
			}
			if (input.IsRegister(KeyCode.Backspace, CodeFlags.None) || input.IsRegister(KeyCode.Delete, CodeFlags.None) || input.IsRegister(KeyCode.Left, CodeFlags.None) || input.IsRegister(KeyCode.Right, CodeFlags.None) || input.IsRegister(KeyCode.Home, CodeFlags.None) || input.IsRegister(KeyCode.PageUp, CodeFlags.None) || input.IsRegister(KeyCode.End, CodeFlags.None) || input.IsRegister(KeyCode.PageDown, CodeFlags.None))
			{
				return true;
			}
		}
		extendSelection = input.HasFlagTwo;
		if (!input.HasFlagOne)
		{
			if (input.Kind == ProcessingStage.KeyDown || input.Kind == ProcessingStage.KeyRepeat)
			{
				KeyCode key = input.Register;
				// HasFlagFour selects the A, C, V and X shortcuts; V and X only act when editing,
				// and paste also needs non-null clipboard text.
				if (input.HasFlagFour)
				{
					switch (key)
					{
					case KeyCode.A:
						SelectRange();
						return true;
					case KeyCode.C:
						InputNames.ClipboardText = SelectedText;
						return true;
					case KeyCode.V:
					{
						string text;
						if (editing)
						{
							text = InputNames.ClipboardText;
							if (text != null)
							{
								SelectedText = text;
								return true;
							}
						}
						break;
					}
					case KeyCode.X:
						if (editing)
						{
							InputNames.ClipboardText = SelectedText;
							SelectedText = null;
							return true;
						}
						break;
					}
				}
				else
				{
					switch (key)
					{
					case KeyCode.Left:
						// Without extend, an existing selection collapses to its left or right
						// edge instead of the caret moving by one.
						MoveCaretTo((!extendSelection && HasSelection) ? selectionStart : (CaretPosition - 1), extendSelection);
						return true;
					case KeyCode.Right:
						MoveCaretTo((!extendSelection && HasSelection) ? selectionEnd : (CaretPosition + 1), extendSelection);
						return true;
					case KeyCode.Home:
					case KeyCode.PageUp:
						MoveCaretTo(0, extendSelection);
						return true;
					case KeyCode.End:
					case KeyCode.PageDown:
						MoveCaretTo(Text.Length, extendSelection);
						return true;
					case KeyCode.Delete:
						if (editing)
						{
							RemoveCharacter(false);
							return true;
						}
						break;
					case KeyCode.Backspace:
						if (editing)
						{
							RemoveCharacter(true);
							return true;
						}
						break;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A click places the caret if the field is topmost and opens it otherwise; a double click
	/// selects all.
	/// </summary>
	protected override bool HandleFocusInput(ShaderOperand input)
	{
		if (input.IsSlotKind(SearchDirection.Click))
		{
			if (IsTopmost)
			{
				MoveCaretTo(CaretIndexAt(input.Position.X), false);
			}
			else
			{
				Open();
			}
			return true;
		}
		if (input.IsSlot(SearchDirection.DoubleClick, CodeFlags.None))
		{
			SelectRange();
			return true;
		}
		// Read-only or unfocused fields scroll by hover when the text is wider than the widget.
		bool hoverScrolls = ((EditMode <= 0) || !IsTopmost);
		if (input.Kind == ProcessingStage.PointerMove)
		{
			if (input.HasFlags(CodeFlags.PrimaryButton))
			{
				SelectTo(CaretIndexAt(input.Position.X));
				return true;
			}
			if (hoverScrolls && ContentWidth > Width)
			{
				// The middle 60% of the width maps onto the full scroll range: with Width 101,
				// ContentWidth 300 and x at 50, the fraction is 0.5, giving a ScrollX of 100.
				double fraction = input.Position.X / (((double)Width) - 1.0);
				fraction = MathUtil.Clamp((fraction - 0.2) / 0.6, 0.0, 1.0);
				ScrollX = (int)((ContentWidth - Width) * fraction);
			}
		}
		if (input.Kind == ProcessingStage.PointerExit && hoverScrolls)
		{
			ScrollX = 0;
		}
		return base.HandleFocusInput(input);
	}

	protected override void ReleaseResources()
	{
		placeholderText = null;
		placeholder = null;
		base.ReleaseResources();
	}

	protected override void Draw(RenderContext context)
	{
		base.Draw(context);
		bool editing = EditMode > 0;
		bool editingFocused = editing && IsTopmost;
		// While edited with focus, the text is always left-aligned, so caret and scroll math match
		// CaretIndexAt.
		TextFlags alignment = (editingFocused ? TextFlags.Left : textAlignment);
		int textWidth = TextMeasure.MeasureWidth(primaryBuffer, Text, 0, -1);
		int rowHeight = Height;
		// AlignOffset distributes the space left after padding, text width and the 14 px icon gap.
		Size2 origin = new Size2(RenderContext.AlignOffset(alignment, Width - baseSize.Horizontal - textWidth - (editing ? 14 : 0), 0), TextTop);
		textOrigin = origin.Add(baseSize.Left + (editing ? 14 : 0), baseSize.Top);
		DrawFrame(true, 4);
		if (editing)
		{
			int iconCenter = Height + 1 >> 1;
			Palette.DrawFrame(context, (Drawable)context.Icons.Resolve(IconId.Edit, null), iconCenter, iconCenter, renderState.Accent, renderState.Background, TextFlags.None);
		}
		if (Text.Length == 0 && !StringUtil.IsNullOrEmpty(placeholderText))
		{
			context.DrawText(primaryBuffer, placeholderText, textOrigin.X, textOrigin.Y, renderState.Muted, TextFlags.Left | TextFlags.Top);
		}
		if (IsTopmost)
		{
			if (selectionStart < selectionEnd)
			{
				int selectionLeft = TextMeasure.MeasureWidth(primaryBuffer, Text, 0, selectionStart);
				int selectionRight = TextMeasure.MeasureWidth(primaryBuffer, Text, 0, selectionEnd);
				// A selection starting at index 0 extends 2 px further left, so it covers the
				// first glyph's edge.
				if (selectionStart == 0)
				{
					selectionLeft -= 2;
				}
				context.FillRect(textOrigin.X + selectionLeft - 1, 0, selectionRight - selectionLeft + 3, rowHeight, 2, renderState.Accent, PackedColor.Multiply(renderState.Shade, 4629981891913580543L), BorderFlags.All);
			}
			else if (!caretHidden || !editing)
			{
				int caretX = TextMeasure.MeasureWidth(primaryBuffer, Text, 0, caretIndex);
				int caretWidth = (editingFocused ? 2 : 1);
				long caretColor = (editing ? renderState.Foreground : renderState.Accent);
				// A blended rectangle 1 px wider on each side sits under the solid caret as a
				// halo.
				context.FillRect(textOrigin.X + caretX - 1, 2, 2 + caretWidth, rowHeight - 4, 0L, Palette.BlendColor(caretColor, renderState.Background));
				context.FillRect(textOrigin.X + caretX, 2, caretWidth, rowHeight - 4, 0L, caretColor);
			}
		}
		context.DrawText(primaryBuffer, Text, textOrigin.X, textOrigin.Y, editing ? PackedColor.Average(renderState.Text, renderState.Shade) : PackedColor.Average(renderState.Text, renderState.Overlay), TextFlags.Left | TextFlags.Top);
	}

	protected override void BuildRenderTargets()
	{
		base.BuildRenderTargets();
		textAlignment = StyleProperties.TextAlign.Get(this) & (TextFlags.Left | TextFlags.Right);
		RefreshPlaceholder();
	}

	protected internal override void OnAttached()
	{
		if (!IsTopmost)
		{
			ScrollX = 0;
		}
	}

	/// <summary>
	/// Clamps the caret and selection so Substring calls stay in range after outside text changes.
	/// </summary>
	protected override void OnTextChanged()
	{
		selectionStart = MathUtil.Min(selectionStart, Text.Length);
		selectionEnd = MathUtil.Min(selectionEnd, Text.Length);
		caretIndex = MathUtil.Min(caretIndex, Text.Length);
	}

	/// <summary>
	/// Backspace at index 0 and Delete at the end do nothing; with a selection, both just delete
	/// it.
	/// </summary>
	private void RemoveCharacter(bool backward)
	{
		ResetBlink();
		if (HasSelection)
		{
			SelectedText = null;
		}
		else
		{
			if (backward)
			{
				if (caretIndex == 0)
				{
					return;
				}
				caretIndex--;
				Text = TextBuilder.Concat(Text.Substring(0, caretIndex), Text.Substring(caretIndex + 1));
				selectionStart = (selectionEnd = caretIndex);
				EnsureCaretVisible();
				return;
			}
			if (caretIndex == Text.Length)
			{
				return;
			}
			// A forward delete leaves the caret index as it is.
			Text = TextBuilder.Concat(Text.Substring(0, caretIndex), Text.Substring(caretIndex + 1, Text.Length - caretIndex - 1));
			EnsureCaretVisible();
		}
	}

	private void RefreshPlaceholder()
	{
		placeholderText = Localize(placeholder);
	}

	/// <summary>
	/// Returns the index whose prefix first grows wider than x, minus one: for "abc" with prefix
	/// widths 6, 12 and 18, x = 8 gives 1; points past the text give Text.Length.
	/// </summary>
	private int CaretIndexAt(int x)
	{
		x -= textOrigin.X - ScrollX;
		for (int i = 1; i <= Text.Length; i++)
		{
			if (x < TextMeasure.MeasureWidth(primaryBuffer, Text, 0, i))
			{
				return i - 1;
			}
		}
		return Text.Length;
	}

	private void ResetBlink()
	{
		caretHidden = false;
		blinkTime = 0f;
	}

	/// <summary>
	/// Only an editable, topmost field scrolls. The caret is kept at least one space plus padding
	/// away from each visible edge.
	/// </summary>
	private void EnsureCaretVisible()
	{
		if (!IsTopmost || EditMode <= 0)
		{
			return;
		}
		if (caretIndex == 0 && ScrollX != 0)
		{
			pendingScroll = 0;
			return;
		}
		// For example, with Width 100, ScrollX 0, caretX 120 and a right gap of 8, the queued
		// scroll becomes 28.
		int caretX = baseSize.Left + 14 + TextMeasure.Measure(primaryBuffer, Text, 0, caretIndex).Width;
		int gap = primaryBuffer.SpaceWidth + baseSize.Left;
		if (caretX - gap < ScrollX)
		{
			pendingScroll = caretX - gap;
			return;
		}
		gap = primaryBuffer.SpaceWidth + baseSize.Right;
		if (caretX + gap - Width > ScrollX)
		{
			pendingScroll = caretX + gap - Width;
		}
		else
		{
			pendingScroll = -1;
		}
	}

	/// <summary>
	/// Selects from the caret to index, always covering at least one character, capped at
	/// Text.Length; the caret itself is not moved.
	/// </summary>
	private void SelectTo(int index)
	{
		if (index > CaretPosition)
		{
			selectionStart = CaretPosition;
			selectionEnd = MathUtil.Min(MathUtil.Max(selectionStart + 1, index), Text.Length);
		}
		else
		{
			selectionStart = index;
			selectionEnd = MathUtil.Min(MathUtil.Max(selectionStart + 1, CaretPosition), Text.Length);
		}
		ResetBlink();
	}

	public static readonly StyleSelector InputKind = new StyleSelector("InputField");
}
