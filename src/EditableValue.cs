/*
 * Edits a typed value as text with an optional suffix. Setting Value5 converts the value, stores
 * it and formats it into both EditText and formattedText. While the user types, OnTextChanged
 * strips the suffix and parses the rest, but adopts the result only when parseState is valid. It
 * leaves formattedText as the last formatted form. Any difference between EditText and
 * formattedText therefore marks an uncommitted edit: Enter commits it through TryRefreshText,
 * Escape reverts it, and Draw shows an error or pending icon.
 */
using System;

internal abstract partial class EditableValue<T> : InputField, IValueEditor<T>
{
    public string Text
    {
        get
        {
            return suffix;
        }
        set
        {
            // A null suffix becomes empty and surrounding spaces are trimmed, so " kg" and "kg"
            // count as the same suffix and cause no reformat.
            string text = StringUtil.NotNull(value, "").Trim();

            if (text.Equals(suffix))
            {
                return;
            }

            suffix = text;
            // Clearing formattedText makes the Value5 setter skip its equality shortcut, so the
            // unchanged value is formatted again with the new suffix.
            formattedText = null;
            Value5 = currentValue;
            MarkDirty();
        }
    }

    public T Value5
    {
        get
        {
            return currentValue;
        }
        set
        {
            T converted = ConvertValue(value);

            // The shortcut applies only after a first format; while formattedText is null, every
            // assignment formats.
            if (formattedText != null && AreEqual(currentValue, converted))
            {
                return;
            }

            currentValue = converted;
            EditText = formattedText = FormatValue(converted);
            // Freshly formatted text is the canonical form, so any earlier parse error is dropped.
            parseState = TextSpan.Empty;
        }
    }

    public bool TryRefreshText()
    {
        // Text with a parse error is left as typed; the caller sees false.
        if (parseState.IsError)
        {
            return false;
        }

        if (StringUtil.AreEqual(EditText, formattedText))
        {
            return false;
        }

        // The value was already taken over by OnTextChanged, so here only its canonical text
        // replaces what the user typed.
        EditText = formattedText = FormatValue(currentValue);
        Register(true);
        return true;
    }

    public override void SelectRange(int start = 0, int end = 0x7FFFFFFF)
    {
        string text = EditText;

        // Only an open-ended end is adjusted, and the selection then stops before the suffix and
        // any whitespace ahead of it: "12 kg" with suffix "kg" gives end 5, then 3, then 2, so
        // "12" is selected.
        if (end >= text.Length)
        {
            end = text.Length;

            if (text.EndsWith(suffix))
            {
                end = text.Length - suffix.Length;
            }

            while (end > 0 && CharCategories.IsWhitespace(text[end - 1]))
            {
                end--;
            }
        }

        base.SelectRange(start, end);
    }

    protected override bool TryHandleInput(ShaderOperand input)
    {
        if (input.IsRegister(KeyCode.Enter, CodeFlags.Primary))
        {
            // This is captured before TryRefreshText because a successful refresh rewrites
            // EditText.
            bool unchanged = StringUtil.AreEqual(EditText, formattedText);

            if (TryRefreshText())
            {
                return true;
            }

            // Enter on text that already matches the formatted value closes the editor; Enter on
            // text with an error falls through to the base handler.
            if (unchanged)
            {
                Close();
                return true;
            }
        }

        if (input.IsRegister(KeyCode.Escape, CodeFlags.Primary))
        {
            // Escape is consumed only when there is something to revert; otherwise the base
            // handler receives it.
            if (parseState.IsError || !StringUtil.AreEqual(EditText, formattedText))
            {
                EditText = formattedText;
                parseState = TextSpan.Empty;
                return true;
            }
        }

        return base.TryHandleInput(input);
    }

    protected override void ReleaseResources()
    {
        currentValue = default(T);
        formattedText = default(string);
        suffix = default(string);
        base.ReleaseResources();
    }

    protected override void Draw(RenderContext context)
    {
        base.Draw(context);
        // The icon is half the height rounded up and sits at the right edge; for example, Height
        // 21 gives size 11 and left Width - 11.
        var size = (Height + 1) >> 1;
        var left = Width - size;

        if (parseState.IsError)
        {
            Palette.DrawFrame(context, context.Icons.GetDrawable(IconId.Error, null),
                left, size, renderState.Foreground, renderState.Background);
        }
        else if (EditMode > 0 && !StringUtil.AreEqual(EditText, formattedText))
        {
            Palette.DrawFrame(context, context.Icons.GetDrawable(IconId.Check, null),
                left, size, renderState.Accent, renderState.Background);
        }
    }

    protected internal override void OnAttached()
    {
        base.OnAttached();

        // When not topmost, pending valid edits are committed and invalid text is put back to the
        // formatted value.
        if (IsTopmost)
        {
            SelectRange();
            return;
        }

        TryRefreshText();

        if (parseState.IsError)
        {
            EditText = formattedText;
            parseState = TextSpan.Empty;
        }
    }

    protected override void OnTextChanged()
    {
        base.OnTextChanged();
        string text = EditText;

        if (text == formattedText)
        {
            return;
        }

        if (text.EndsWith(suffix))
        {
            // The suffix is removed before parsing, so "12 kg" parses "12".
            text = text.Substring(0, text.Length - suffix.Length).Trim();
        }

        T parsed = ConvertValue(ParseText(text, out parseState));

        // An invalid parse leaves currentValue unchanged; only parseState records the error.
        if (parseState.IsValid)
        {
            // The value is stored without reformatting so the user's typing is not overwritten;
            // formattedText stays behind until TryRefreshText.
            currentValue = parsed;
        }
    }

    [Hook]
    protected virtual T ConvertValue(T value)
    {
        return value;
    }

    private string FormatValue(T value)
    {
        string text = ToDisplayString(value);

        // An empty display string stays empty and gets no suffix.
        if (text == null || text.Length == 0)
        {
            return "";
        }

        if (suffix.Length == 0)
        {
            return text;
        }

        return TextBuilder.CreateEncoder("# #").Insert(text).Format(suffix);
    }
}
