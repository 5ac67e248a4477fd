using System.Text;

/// <summary>
/// A string written as a quoted literal: in double quotes (or single quotes), with backslash,
/// the quote and control characters escaped.
/// </summary>
internal struct QuotedText
{
    private readonly string text;
    private readonly bool singleQuotes;

    public QuotedText(string text, bool singleQuotes)
    {
        this.text = text;
        this.singleQuotes = singleQuotes;
    }

    public override string ToString()
    {
        char quote = singleQuotes ? '\'' : '"';
        StringBuilder result = new StringBuilder((text == null ? 0 : text.Length) + 2);
        result.Append(quote);
        foreach (char c in text ?? string.Empty)
        {
            switch (c)
            {
                case '\\': result.Append("\\\\"); break;
                case '\n': result.Append("\\n"); break;
                case '\r': result.Append("\\r"); break;
                case '\t': result.Append("\\t"); break;
                default:
                    if (c == quote)
                    {
                        result.Append('\\').Append(c);
                    }
                    else if (c < ' ')
                    {
                        result.Append("\\u").Append(((int)c).ToString("x4"));
                    }
                    else
                    {
                        result.Append(c);
                    }
                    break;
            }
        }
        return result.Append(quote).ToString();
    }
}
