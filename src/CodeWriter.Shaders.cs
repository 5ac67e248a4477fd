/// <summary>
/// CodeWriter members under the names the shader writers use.
/// </summary>
internal partial class CodeWriter
{
    /// <summary>Ends a statement with ";".</summary>
    public CodeWriter EndStatement(bool breakable) => Semicolon(breakable);

    /// <summary>Writes an opening token and remembers its closing partner; same as <see cref="Open(string, string)"/>.</summary>
    public CodeWriter OpenGroup(string open, string close) => Open(open, close);

    /// <summary>Writes a member access dot.</summary>
    public CodeWriter WriteDot() => Write(".", false);

    private bool breakAllowed;
    private int wrapIndent;

    /// <summary>When set, the next token is never moved to a new line; writing it clears the flag.</summary>
    public bool NoBreak { get; set; }

    /// <summary>True while the current line continues a line broken at the maximum width.</summary>
    public bool IsWrapping { get; private set; }

    /// <summary>
    /// Marks a break opportunity without a space: the next token that may break starts a new line
    /// when it would pass the maximum width.
    /// </summary>
    public void AllowBreak() => breakAllowed = true;

    /// <summary>Makes lines broken from the current one continue at the current column.</summary>
    public void MarkWrapIndent() => wrapIndent = column;

    /// <summary>Breaks the line at the maximum width: the continuation starts at the marked column.</summary>
    private void WrapLine()
    {
        int indentTo = wrapIndent;
        NewLine(1);
        StartLine();
        while (column < indentTo)
            Put(" ");
        wrapIndent = indentTo;
        IsWrapping = true;
    }
}
