using System.Collections.Generic;

/// <summary>
/// The short-named CodeWriter calls of the documentation nodes and the AsciiDoc writer: XML
/// elements, quotes and brackets that <see cref="Close"/> closes, and verbatim sections.
/// </summary>
internal partial class CodeWriter
{
    private readonly Stack<bool> verbatimStates = new Stack<bool>();
    private bool verbatim;

    /// <summary>Writes <paramref name="text"/>; see <see cref="Write(string, bool)"/>.</summary>
    public CodeWriter WriteText(string text, bool breakable) => Write(text, breakable && !verbatim);

    /// <summary>
    /// Writes text of several lines, each line on a line of its own. Verbatim text is written as
    /// it is; otherwise the words of a line are separated by breakable spaces.
    /// </summary>
    public CodeWriter Write(string text, WriteMode mode)
    {
        if (text == null)
            return this;
        string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            if (i > 0)
                NewLine(1);
            if (mode == WriteMode.Verbatim)
            {
                Write(lines[i], false);
                continue;
            }
            string[] words = lines[i].Split(' ');
            for (int j = 0; j < words.Length; j++)
            {
                if (words[j].Length == 0)
                    continue;
                if (j > 0)
                    Space(!verbatim);
                Write(words[j], !verbatim);
            }
        }
        return this;
    }

    /// <summary>
    /// Starts a section in which the spaces and tokens written through <see cref="WriteText(string, bool)"/>
    /// and <see cref="TextSpace"/> never start a new line when <paramref name="isVerbatim"/> is set;
    /// <see cref="EndVerbatim"/> ends it.
    /// </summary>
    public CodeWriter BeginVerbatim(bool isVerbatim)
    {
        verbatimStates.Push(verbatim);
        verbatim = isVerbatim;
        return this;
    }

    /// <summary>Ends the section that the last <see cref="BeginVerbatim"/> started.</summary>
    public CodeWriter EndVerbatim()
    {
        if (verbatimStates.Count > 0)
            verbatim = verbatimStates.Pop();
        return this;
    }

    /// <summary>Writes the start tag of the XML element <paramref name="name"/>; <see cref="Close"/> writes its end tag.</summary>
    public CodeWriter OpenElement(string name) => Open("<" + name + ">", "</" + name + ">");

    public CodeWriter TextSpace(bool breakable = false) => Space(breakable && !verbatim);

    /// <summary>True when nothing has been written on the current line yet.</summary>
    public bool AtLineBreak => atLineStart;

    /// <summary>Whether breakable spaces and tokens may start a new line at the maximum width.</summary>
    public bool AutoWrap
    {
        get => !verbatim;
        set => verbatim = !value;
    }

    /// <summary>Starts a new line unless the current one is empty.</summary>
    public CodeWriter EnsureLineStart() => EnsureNewLine();

    /// <summary>Writes the separator between a value and its type.</summary>
    public CodeWriter TypeSeparator() => Write(":", false);

    /// <summary>Starts strong (emphasised) text, ended by <see cref="End"/>; plain text has no marks for it.</summary>
    public CodeWriter BeginStrong() => Open("", "");

    /// <summary>Starts a block, ended by <see cref="End"/>; plain text has no marks for it.</summary>
    public CodeWriter BeginBlock() => Open("", "");

    /// <summary>Ends the innermost span begun by BeginStrong, BeginBlock or Open.</summary>
    public CodeWriter End() => Close();
}
