using System;
using System.Collections.Generic;

/// <summary>
/// Writes source code as indented text to a character stream. Tokens go on the current line; the
/// first token of a line is preceded by the indentation and the line prefix. Open* writes an opening
/// bracket and remembers its partner, which <see cref="Close"/> writes. A breakable space or token
/// starts a new line instead when the line has reached the maximum width.
/// </summary>
internal partial class CodeWriter : IDisposable
{
    private readonly Base85Encoding output;
    private readonly int maxWidth;
    private readonly string indentUnit;
    private readonly FormatOptions options;
    private readonly Stack<string> closers = new Stack<string>();
    private string linePrefix;
    private int indent;
    private int column;
    private bool atLineStart = true;
    private bool pendingSpace;

    public CodeWriter(Base85Encoding output, int maxWidth, string indentUnit, FormatOptions options)
    {
        this.output = output;
        this.maxWidth = maxWidth;
        this.indentUnit = indentUnit ?? "  ";
        this.options = options;
    }

    /// <summary>Column of the next character on the current line.</summary>
    public int Column => column;

    public int LineWidth => maxWidth;

    private void Put(string text)
    {
        output.Write(text, 0, text.Length);
        column += text.Length;
    }

    /// <summary>At the start of a line, writes the indentation and the line prefix.</summary>
    public CodeWriter StartLine()
    {
        if (!atLineStart)
            return this;
        atLineStart = false;
        for (int i = 0; i < indent; i++)
            Put(indentUnit);
        if (linePrefix != null)
            Put(linePrefix);
        return this;
    }

    /// <summary>
    /// Writes <paramref name="text"/> on the current line. When it would pass the maximum width and
    /// follows a breakable space (or is <paramref name="breakable"/> itself), a new line is started first.
    /// </summary>
    public CodeWriter Write(string text, bool breakable)
    {
        if (string.IsNullOrEmpty(text))
            return this;
        int width = text.Length + (pendingSpace ? 1 : 0);
        if ((breakable || pendingSpace || breakAllowed) && !NoBreak && !atLineStart && maxWidth > 0 && column + width > maxWidth)
            WrapLine();
        breakAllowed &= NoBreak;
        NoBreak = false;
        StartLine();
        if (pendingSpace)
            Put(" ");
        pendingSpace = false;
        Put(text);
        return this;
    }

    public CodeWriter Write(string text) => Write(text, false);

    /// <summary>Writes <paramref name="c"/> <paramref name="count"/> times.</summary>
    public CodeWriter Write(char c, int count) => Write(new string(c, Math.Max(0, count)), false);

    /// <summary>Ends the current line and writes <paramref name="count"/> - 1 empty lines.</summary>
    public CodeWriter NewLine(int count)
    {
        string separator = CharCategories.GetLineSeparator(options);
        for (int i = 0; i < count; i++)
        {
            output.Write(separator, 0, separator.Length);
            column = 0;
            atLineStart = true;
            pendingSpace = false;
        }
        IsWrapping = false;
        wrapIndent = 0;
        return this;
    }

    /// <summary>Starts a new line unless the current one is empty.</summary>
    public CodeWriter EnsureNewLine() => atLineStart ? this : NewLine(1);

    /// <summary>Begins a line of its own (same as <see cref="EnsureNewLine"/>).</summary>
    public CodeWriter BeginLine() => EnsureNewLine();

    /// <summary>
    /// Writes a space before the next token (nothing at the start of a line); at a breakable space
    /// the next token starts a new line when it would pass the maximum width.
    /// </summary>
    public CodeWriter Space(bool breakable)
    {
        if (atLineStart)
            return this;
        if (!breakable)
        {
            Put(" ");
            return this;
        }
        pendingSpace = true;
        return this;
    }

    public CodeWriter Comma(bool breakable) => Write(",", false);

    public CodeWriter Colon() => Write(":", false);

    public CodeWriter Semicolon(bool breakable) => Write(";", false);

    public CodeWriter Indent(int levels)
    {
        indent += levels;
        return this;
    }

    public CodeWriter Unindent(int levels)
    {
        indent = Math.Max(0, indent - levels);
        return this;
    }

    /// <summary>Text written after the indentation of each new line (such as " * " in block comments); null for none.</summary>
    public CodeWriter SetLinePrefix(string prefix)
    {
        linePrefix = prefix;
        return this;
    }

    /// <summary>Writes <paramref name="open"/> and remembers <paramref name="close"/> for <see cref="Close"/>.</summary>
    public CodeWriter Open(string open, string close)
    {
        Write(open, false);
        closers.Push(close ?? "");
        return this;
    }

    public CodeWriter Open(string quote) => Open(quote, quote);

    public CodeWriter OpenParen() => Open("(", ")");

    public CodeWriter OpenBracket() => Open("[", "]");

    public CodeWriter OpenBrace() => Open("{", "}");

    public CodeWriter OpenAngle() => Open("<", ">");

    /// <summary>Writes the partner of the innermost open bracket.</summary>
    public CodeWriter Close()
    {
        if (closers.Count == 0)
            throw new InvalidOperationException("CodeWriter.Close: nothing is open.");
        return Write(closers.Pop(), false);
    }

    public void Flush() => output.Flush();

    public void Dispose() => Flush();
}
