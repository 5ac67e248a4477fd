/*
 * Edits a value whose conversion also depends on an option and an alternate flag. Changing either
 * setting runs the current value through ConvertValue again by assigning Value5. That reformats
 * the text only when the converted value differs, or when no text has been formatted yet.
 */
using System;

internal abstract partial class EditableOptionValue<T, TOption> : EditableValue<T>, IPairHolder<T, TOption>, IValueEditor<T>
{
    public TOption Option
    {
        get
        {
            return option;
        }
        set
        {
            if (object.Equals(value, option))
            {
                return;
            }

            option = value;
            Value5 = ConvertValue(Value5);
        }
    }

    public bool IsAlternate
    {
        get
        {
            return isAlternate;
        }
        set
        {
            if (value == isAlternate)
            {
                return;
            }

            isAlternate = value;
            Value5 = ConvertValue(Value5);
        }
    }

    protected override void ReleaseResources()
    {
        option = default(TOption);
        base.ReleaseResources();
    }
}
