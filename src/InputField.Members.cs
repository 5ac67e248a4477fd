/// <summary>The placeholder and the edited text of an input field.</summary>
internal partial class InputField
{
    /// <summary>The placeholder shown, localized, while the field is empty.</summary>
    public string Hint
    {
        get { return placeholder; }
        set
        {
            placeholder = value;
            MarkLayoutDirty();
        }
    }

    /// <summary>The text being edited.</summary>
    protected string EditText
    {
        get { return Text; }
        set { Text = value; }
    }
}
