using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>Text split into lines (line breaks \r\n, \n or \r), as read from comments and text files.</summary>
internal partial class DocCommentParser : IEnumerable<string>
{
    private readonly string[] lines;

    public DocCommentParser(string text)
    {
        lines = (text ?? "").Replace("\r\n", "\n").Split('\n', '\r');
    }

    public static DocCommentParser FromText(string text) => new DocCommentParser(text);

    public static DocCommentParser Parse(string text) => new DocCommentParser(text);

    public int LineCount => lines.Length;

    public int Count => lines.Length;

    public string GetLine(int index) => lines[index];

    /// <summary>The text the lines were read from, with its line breaks as \n.</summary>
    public string Source => string.Join("\n", lines);

    public int MaxLineLength
    {
        get
        {
            int max = 0;
            foreach (string line in lines)
                max = Math.Max(max, line.Length);
            return max;
        }
    }

    /// <summary>
    /// The lines joined with the separator of <paramref name="options"/>; with
    /// <see cref="FormatOptions.TrimIndent"/> the indentation common to all non-blank lines is removed.
    /// When <paramref name="trailingBreak"/>, the text ends with a line break.
    /// </summary>
    public string ToText(bool trailingBreak, FormatOptions options)
    {
        int cut = 0;
        if ((options & FormatOptions.TrimIndent) != 0)
        {
            cut = int.MaxValue;
            foreach (string line in lines)
            {
                int n = 0;
                while (n < line.Length && char.IsWhiteSpace(line[n]))
                    n++;
                if (n < line.Length)
                    cut = Math.Min(cut, n);
            }
            if (cut == int.MaxValue)
                cut = 0;
        }
        string separator = CharCategories.GetLineSeparator(options);
        var sb = new StringBuilder();
        for (int i = 0; i < lines.Length; i++)
        {
            if (i > 0)
                sb.Append(separator);
            sb.Append(lines[i].Length > cut ? lines[i].Substring(cut) : lines[i].TrimStart());
        }
        if (trailingBreak)
            sb.Append(separator);
        return sb.ToString();
    }

    public IEnumerator<string> GetEnumerator() => ((IEnumerable<string>)lines).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => lines.GetEnumerator();
}
