/// <summary>
/// The token-level calls of the C++ and C# source writers, made of the primitives above.
/// </summary>
internal sealed partial class SourceWriter
{
    /// <summary>
    /// The prefix written at the start of each line; null for none.
    /// </summary>
    public string LinePrefix
    {
        get { return CurrentLine; }
        set { CurrentLine = value; }
    }

    public int Indentation
    {
        get { return IndentLevel; }
        set { IndentLevel = value; }
    }

    /// <summary>
    /// True while line breaks are suppressed, which is how minified code is written.
    /// </summary>
    public bool IsMinified => SuppressWrap;

    public bool SuppressFormatting => SuppressWrap;

    /// <summary>
    /// Writes text on the current line; a breakable token may be followed by a line break.
    /// </summary>
    public void Write(string text, bool breakable)
    {
        Append(text, breakable);
    }

    public void Append(string text, bool breakable = false)
    {
        WriteText(text);
        if (breakable)
            MarkBreak(1);
    }

    /// <summary>
    /// Writes a space, unless at the start of a line.
    /// </summary>
    public void Append()
    {
        Space();
    }

    /// <summary>
    /// Writes a space, unless at the start of a line or, when soft, inside minified code.
    /// </summary>
    public void Append(bool soft)
    {
        SpaceIfNeeded(soft);
    }

    /// <summary>
    /// Writes the text and finishes the line.
    /// </summary>
    public void WriteLine(string text)
    {
        WriteLine(text, false);
    }

    /// <summary>
    /// Marks a position at which the line may be broken, with the given strength.
    /// </summary>
    public void Append(int level)
    {
        MarkBreak(level);
    }

    public void WriteSpace()
    {
        Space();
    }

    /// <summary>
    /// Finishes the current line if it holds any text.
    /// </summary>
    public void NewLine()
    {
        FlushPending();
    }

    public void EnsureNewLine()
    {
        FlushPending();
    }

    public void EnsureBlankLines(int count)
    {
        WriteBlankLines(count);
    }

    /// <summary>
    /// Fills the rest of the line with the character, as a separator rule.
    /// </summary>
    public void WriteRule(char ch)
    {
        PadToWidth(ch);
    }

    public void BreakHint(int level)
    {
        MarkBreak(level);
    }

    public void OpenParen()
    {
        BeginParenGroup();
    }

    public void OpenAngle(bool spaced)
    {
        BeginAngleGroup(spaced);
    }

    public void OpenBrace()
    {
        BeginBraceGroup();
    }

    public void OpenBracket()
    {
        BeginBracketGroup();
    }

    public void OpenSquare()
    {
        BeginBracketGroup();
    }

    /// <summary>
    /// Opens an angle-bracket group (type parameter or argument list).
    /// </summary>
    public void Indent(bool spaced)
    {
        BeginAngleGroup(spaced);
    }

    /// <summary>
    /// Closes the group opened last.
    /// </summary>
    public void Close()
    {
        EndGroup();
    }

    public void CloseBracket()
    {
        EndGroup();
    }

    /// <summary>
    /// Sets the line prefix, appended to the current one or in its place, until <see cref="Undent()"/>.
    /// </summary>
    public void Indent(string prefix, bool append)
    {
        PushPrefix(prefix, append);
    }

    public void Undent()
    {
        PopPrefix();
    }

    public void Undent(string text, bool breakable)
    {
        Append(text, breakable);
    }

    public void Unindent()
    {
        Outdent();
    }
}
