using System.Collections.Generic;

internal abstract partial class EditableValue<T>
{
    /// <summary>The last value that parsed (or was set).</summary>
    private T currentValue;

    /// <summary>The text of <see cref="currentValue"/> as last shown; null forces a reformat.</summary>
    private string formattedText;

    /// <summary>The unit text shown after the value (the <see cref="Text"/> property).</summary>
    private string suffix = "";

    /// <summary>The outcome of parsing the edited text (an error span while it is invalid).</summary>
    private TextSpan parseState = TextSpan.Empty;

    protected EditableValue(int editMode = 1, string hint = null) : base(editMode, hint)
    {
    }

    /// <summary>Parses the edited text (without the suffix); <paramref name="state"/> tells whether it is valid.</summary>
    protected abstract T ParseText(string text, out TextSpan state);

    /// <summary>The text shown for <paramref name="value"/>.</summary>
    protected abstract string ToDisplayString(T value);

    protected virtual bool AreEqual(T left, T right) => EqualityComparer<T>.Default.Equals(left, right);
}
