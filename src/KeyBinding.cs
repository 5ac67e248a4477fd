/// <summary>
/// Shortcut made of a key or button plus Shift, Alt and Control. It is empty when it has no key and
/// no button.
/// </summary>
[TestHook]
[Flag]
[Inline]
internal partial struct KeyBinding
{
    public static readonly KeyBinding Empty;
    public readonly SearchDirection Button;
    public readonly KeyCode Key;
    public readonly CodeFlags Modifiers;
    private readonly string text;

    public bool IsEmpty
    {
        get { return this.text == null; }
    }

    public KeyBinding(KeyCode a, CodeFlags b = CodeFlags.None)
    {
        this.Button = SearchDirection.None;
        this.Key = a;
        // Only the three modifier flags are kept; button flags are ignored for matching.
        this.Modifiers = b & (CodeFlags.Shift | CodeFlags.Alt | CodeFlags.Control);
        this.text = KeyBinding.Describe(a, SearchDirection.None, b);
    }

    /// <summary>
    /// Only Click events match. Modifiers must match exactly, so Control+S does not match a
    /// Control+Shift+S click.
    /// </summary>
    public bool Matches(ShaderOperand a)
    {
        if (this.IsEmpty || a.Stage != ProcessingStage.Click)
        {
            return false;
        }

        if (this.Key == KeyCode.None || a.Register != this.Key)
        {
            if (this.Button == SearchDirection.None || a.Slot != this.Button)
            {
                return false;
            }
        }

        return (int) this.Modifiers == ((int) a.Flags & (int) (CodeFlags.Shift | CodeFlags.Alt | CodeFlags.Control));
    }

    public override string ToString()
    {
        if (this.text != null)
        {
            return this.text;
        }

        return "";
    }

    private static string Describe(KeyCode a, SearchDirection b, CodeFlags x)
    {
        if (a == KeyCode.None && b == SearchDirection.None)
        {
            return null;
        }

        // Modifiers are always written in the order Control, Alt, Shift, each followed by '+'.
        CharArrayBuilder c = new CharArrayBuilder(32);
        if ((x & CodeFlags.Control) != 0)
        {
            c.Append(InputNames.KeyName(KeyCode.Control));
            c.Append('+', 1);
        }

        if ((x & CodeFlags.Alt) != 0)
        {
            c.Append(InputNames.KeyName(KeyCode.Alt));
            c.Append('+', 1);
        }

        if ((x & CodeFlags.Shift) != 0)
        {
            c.Append(InputNames.KeyName(KeyCode.Shift));
            c.Append('+', 1);
        }

        if (a != KeyCode.None)
        {
            c.Append(InputNames.KeyName(a));
        }

        if (b != SearchDirection.None)
        {
            c.Append(InputNames.ButtonName(b));
        }

        return c.ToString();
    }
}
