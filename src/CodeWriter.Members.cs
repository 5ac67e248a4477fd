using System.Collections.Generic;

/// <summary>
/// The short-named CodeWriter calls of the documentation nodes and the AsciiDoc writer: XML
/// elements, quotes and brackets that <see cref="lwd"/> closes, and verbatim sections.
/// </summary>
internal partial class CodeWriter
{
    private readonly Stack<bool> verbatimStates = new Stack<bool>();
    private bool verbatim;

    /// <summary>Writes <paramref name="text"/>; see <see cref="Write(string, bool)"/>.</summary>
    public CodeWriter lvy(string text, bool breakable) => Write(text, breakable && !verbatim);

    /// <summary>Writes <paramref name="open"/> and remembers <paramref name="close"/> for <see cref="lwd"/>.</summary>
    public CodeWriter lvy(string open, string close) => Open(open, close);

    public CodeWriter lvy(int levels) => Unindent(levels);

    /// <summary>Sets the text written after the indentation of each new line; null for none.</summary>
    public CodeWriter lvy(string prefix) => SetLinePrefix(prefix);

    /// <summary>
    /// Writes text of several lines, each line on a line of its own. Verbatim text is written as
    /// it is; otherwise the words of a line are separated by breakable spaces.
    /// </summary>
    public CodeWriter lvy(string text, WriteMode mode)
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
    /// Starts a section in which the spaces and tokens written through <see cref="lvy(string, bool)"/>
    /// and <see cref="lwb"/> never start a new line when <paramref name="isVerbatim"/> is set;
    /// <see cref="lvz()"/> ends it.
    /// </summary>
    public CodeWriter lvy(bool isVerbatim)
    {
        verbatimStates.Push(verbatim);
        verbatim = isVerbatim;
        return this;
    }

    /// <summary>Ends the section that the last <see cref="lvy(bool)"/> started.</summary>
    public CodeWriter lvz()
    {
        if (verbatimStates.Count > 0)
            verbatim = verbatimStates.Pop();
        return this;
    }

    public CodeWriter lvz(int levels) => Indent(levels);

    /// <summary>Writes a quote and remembers it as its own partner.</summary>
    public CodeWriter lvz(string quote) => Open(quote);

    public CodeWriter lvz(bool breakable) => Comma(breakable);

    /// <summary>Writes the start tag of the XML element <paramref name="name"/>; <see cref="lwd"/> writes its end tag.</summary>
    public CodeWriter lwa(string name) => Open("<" + name + ">", "</" + name + ">");

    public CodeWriter lwa(int count) => NewLine(count);

    public CodeWriter lwb(bool breakable = false) => Space(breakable && !verbatim);

    public CodeWriter lwc() => OpenBracket();

    /// <summary>Writes the partner of the innermost open element, quote or bracket.</summary>
    public CodeWriter lwd() => Close();

    public CodeWriter lwg() => EnsureNewLine();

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

    /// <summary>Same as <see cref="lvy(string, WriteMode)"/>.</summary>
    public CodeWriter Write(string text, WriteMode mode) => lvy(text, mode);

    /// <summary>Starts strong (emphasised) text, ended by <see cref="End"/>; plain text has no marks for it.</summary>
    public CodeWriter BeginStrong() => Open("", "");

    /// <summary>Starts a block, ended by <see cref="End"/>; plain text has no marks for it.</summary>
    public CodeWriter BeginBlock() => Open("", "");

    /// <summary>Ends the innermost span begun by BeginStrong, BeginBlock or Open.</summary>
    public CodeWriter End() => Close();
}
