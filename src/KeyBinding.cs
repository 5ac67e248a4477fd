[TestHook]
[Flag]
[Inline]
internal partial struct KeyBinding
{
    /// <summary>
    /// Default value whose text is null, so IsEmpty is true and Matches always returns false.
    /// </summary>
    public static readonly KeyBinding Empty;
    public readonly SearchDirection Button;
    public readonly KeyCode Key;
    public readonly CodeFlags Modifiers;
    private readonly string text;

    public bool IsEmpty
    {
        get { return this.text == null; }
    }

    /// <summary>
    /// A key of KeyCode.None makes Describe return null, which gives an empty binding.
    /// </summary>
    public KeyBinding(KeyCode key, CodeFlags modifiers = CodeFlags.None)
    {
        this.Button = SearchDirection.None;
        this.Key = key;
        // Only the Shift, Alt and Control bits are kept, the same three bits that Matches
        // compares.
        this.Modifiers = modifiers & (CodeFlags.Shift | CodeFlags.Alt | CodeFlags.Control);
        this.text = KeyBinding.Describe(key, SearchDirection.None, modifiers);
    }

    /// <summary>
    /// Matches only Click-stage operands. The operand's register must equal Key; failing that, its
    /// slot must equal a non-None Button. The Shift, Alt and Control bits must then equal Modifiers
    /// exactly, so for a Control+S binding, a click of S with Control and Shift held fails. Other
    /// flag bits, such as mouse buttons, are ignored.
    /// </summary>
    public bool Matches(ShaderOperand input)
    {
        if (this.IsEmpty || input.Stage != ProcessingStage.Click)
        {
            return false;
        }

        if (this.Key == KeyCode.None || input.Register != this.Key)
        {
            if (this.Button == SearchDirection.None || input.Slot != this.Button)
            {
                return false;
            }
        }

        return (int) this.Modifiers == ((int) input.Flags & (int) (CodeFlags.Shift | CodeFlags.Alt | CodeFlags.Control));
    }

    public override string ToString()
    {
        if (this.text != null)
        {
            return this.text;
        }

        return "";
    }

    /// <summary>
    /// Builds the label from the Control, Alt and Shift names, each followed by '+', then the key
    /// name and the button name. It returns null when both key and button are None.
    /// </summary>
    private static string Describe(KeyCode key, SearchDirection button, CodeFlags modifiers)
    {
        if (key == KeyCode.None && button == SearchDirection.None)
        {
            return null;
        }

        CharArrayBuilder builder = new CharArrayBuilder(32);
        if ((modifiers & CodeFlags.Control) != 0)
        {
            builder.Append(InputNames.KeyName(KeyCode.Control));
            builder.Append('+', 1);
        }

        if ((modifiers & CodeFlags.Alt) != 0)
        {
            builder.Append(InputNames.KeyName(KeyCode.Alt));
            builder.Append('+', 1);
        }

        if ((modifiers & CodeFlags.Shift) != 0)
        {
            builder.Append(InputNames.KeyName(KeyCode.Shift));
            builder.Append('+', 1);
        }

        if (key != KeyCode.None)
        {
            builder.Append(InputNames.KeyName(key));
        }

        if (button != SearchDirection.None)
        {
            builder.Append(InputNames.ButtonName(button));
        }

        return builder.ToString();
    }
}
