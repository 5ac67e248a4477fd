/// <summary>
/// Holds a checked flag for subclasses; each real change marks the component dirty and then calls
/// OnCheckedChanged.
/// </summary>
internal abstract class ToggleView : GuiComponent
{
	private bool isChecked;

	public bool IsChecked
	{
		get
		{
			return isChecked;
		}
		set
		{
			if (isChecked != value)
			{
				isChecked = value;
				MarkDirty();
				OnCheckedChanged();
			}
		}
	}

	protected ToggleView(bool isChecked = false)
	{
		this.isChecked = isChecked;
		IsCapturable = true;
	}

	[Hook]
	protected virtual void OnCheckedChanged()
	{
	}
}
