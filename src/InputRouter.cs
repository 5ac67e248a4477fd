internal sealed partial class InputRouter : Panel
{
	/// <summary>
	/// Passes the same rectangle's size as the second argument, so the layout size always matches
	/// the given bounds.
	/// </summary>
	public void Reposition(Rect movePos)
	{
		SetLayout(movePos, movePos.Size);
	}

	protected override bool TryHandleInput(ShaderOperand input)
	{
		if (base.TryHandleInput(input))
		{
			return true;
		}
		// Escape only clears focus when a child holds it and the base class has not already
		// handled the input.
		if (focusedChild != null && input.IsRegister(KeyCode.Escape, CodeFlags.None))
		{
			ClearFocus();
			return true;
		}
		return false;
	}

	protected override bool HandleFocusInput(ShaderOperand input)
	{
		if (base.HandleFocusInput(input))
		{
			return true;
		}
		// A pointer press that lands outside every child's bounds clears focus and dismisses this
		// panel. It still returns false, so the press is not reported as handled.
		if (input.Stage == ProcessingStage.PointerDown)
		{
			bool outside = true;
			for (int i = 0; i < Children2.Length; i++)
			{
				if (Children2.GetAt(i).Bounds.Contains(input.Position))
				{
					outside = false;
					break;
				}
			}
			if (outside)
			{
				ClearFocus();
				Dismiss();
			}
		}
		return false;
	}
}
