using System.Text;

/// <summary>
/// Text of inline documentation content as it is written in documentation source.
/// </summary>
internal static partial class InlineText
{
    /// <summary>
    /// Escapes the characters that XML documentation source gives a meaning: &amp;, &lt; and &gt;,
    /// and the double quote too when <paramref name="quotes"/> is set (text inside an attribute).
    /// </summary>
    public static string Escape(string text, bool quotes)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        StringBuilder sb = new StringBuilder(text.Length + 8);
        foreach (char c in text)
        {
            switch (c)
            {
                case '&': sb.Append("&amp;"); break;
                case '<': sb.Append("&lt;"); break;
                case '>': sb.Append("&gt;"); break;
                case '"':
                    if (quotes)
                        sb.Append("&quot;");
                    else
                        sb.Append(c);
                    break;
                default: sb.Append(c); break;
            }
        }
        return sb.ToString();
    }
}
