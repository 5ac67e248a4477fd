using System.Text;

internal sealed partial class XmlDocFormatter
{
    /// <summary>
    /// Replaces <paramref name="prefix"/> with <paramref name="replacement"/> where it starts a
    /// line of <paramref name="text"/> (the marker that keeps the indentation of code lines).
    /// </summary>
    public static string Format(string text, string prefix, string replacement)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(prefix))
            return text;
        string[] lines = text.Split('\n');
        StringBuilder sb = new StringBuilder(text.Length);
        for (int i = 0; i < lines.Length; i++)
        {
            if (i > 0)
                sb.Append('\n');
            string line = lines[i];
            sb.Append(line.StartsWith(prefix) ? replacement + line.Substring(prefix.Length) : line);
        }
        return sb.ToString();
    }

    private static string GetReplacedString(string str, string prefix, string replacement)
    {
        return Format(str, prefix, replacement);
    }
}
