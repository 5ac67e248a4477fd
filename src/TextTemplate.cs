using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A text with numbered argument slots, such as a tile URL "https://host/{0}/{1}/{2}.png".
/// A slot is "{n}" with a decimal index; "{{" and "}}" stand for literal braces. Fill the slots
/// through a session and render it.
/// </summary>
internal sealed class TextTemplate
{
    private readonly string text;
    // Literal pieces and slot indices alternate: literals[i] comes before slots[i].
    private readonly string[] literals;
    private readonly int[] slots;
    private readonly int argumentCount;

    private TextTemplate(string text, string[] literals, int[] slots)
    {
        this.text = text;
        this.literals = literals;
        this.slots = slots;
        foreach (int slot in slots)
        {
            argumentCount = Math.Max(argumentCount, slot + 1);
        }
    }

    /// <summary>The number of arguments: one more than the highest slot index.</summary>
    public int ArgumentCount => argumentCount;

    /// <summary>A new session for filling in the arguments.</summary>
    public TemplateSession Session => new TemplateSession(this);

    /// <summary>Parses the template; a lone brace or a bad slot index throws ParseException.</summary>
    public static TextTemplate Compile(string text)
    {
        if (text == null)
        {
            throw new ParseException("The template is missing.");
        }
        List<string> literals = new List<string>();
        List<int> slots = new List<int>();
        StringBuilder literal = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '}')
            {
                if (i + 1 >= text.Length || text[i + 1] != '}')
                {
                    throw new ParseException("Unmatched '}' at " + i + " in template: " + text);
                }
                literal.Append('}');
                i++;
                continue;
            }
            if (c != '{')
            {
                literal.Append(c);
                continue;
            }
            if (i + 1 < text.Length && text[i + 1] == '{')
            {
                literal.Append('{');
                i++;
                continue;
            }
            int end = text.IndexOf('}', i + 1);
            int index;
            if (end < 0 || !int.TryParse(text.AsSpan(i + 1, end - i - 1), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out index))
            {
                throw new ParseException("Invalid argument slot at " + i + " in template: " + text);
            }
            literals.Add(literal.ToString());
            literal.Clear();
            slots.Add(index);
            i = end;
        }
        literals.Add(literal.ToString());
        return new TextTemplate(text, literals.ToArray(), slots.ToArray());
    }

    /// <summary>The text with each slot replaced by its argument (an unset argument is empty).</summary>
    internal string Render(string[] arguments)
    {
        StringBuilder result = new StringBuilder();
        for (int i = 0; i < slots.Length; i++)
        {
            result.Append(literals[i]).Append(arguments[slots[i]]);
        }
        return result.Append(literals[slots.Length]).ToString();
    }

    /// <summary>The template text as compiled.</summary>
    public override string ToString() => text;
}
