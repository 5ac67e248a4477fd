using System;

/// <summary>The arguments of one rendering of a TextTemplate.</summary>
internal sealed class TemplateSession
{
    private readonly TextTemplate template;
    private readonly string[] arguments;

    public TemplateSession(TextTemplate template)
    {
        this.template = template;
        arguments = new string[template.ArgumentCount];
        for (int i = 0; i < arguments.Length; i++)
        {
            arguments[i] = "";
        }
    }

    // Arguments past the template's slots are not used and are ignored.
    public void SetArgument(int index, string value, TextEscaper escaper = null)
    {
        if (index >= 0 && index < arguments.Length)
        {
            arguments[index] = value == null ? "" : escaper == null ? value : escaper.Escape(value);
        }
    }

    public void SetArgument(int index, long value, NumberStyle style = NumberStyle.Default)
    {
        SetArgument(index, TextBuilder.FormatLong(value, style));
    }

    public void SetArgument(int index, double value, NumberStyle style = NumberStyle.Default)
    {
        SetArgument(index, TextBuilder.FormatDouble(value, style));
    }

    public string Render() => template.Render(arguments);
}
