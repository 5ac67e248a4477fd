/// <summary>The calls of the modules' diagnostics: a piece of text, line ends, the end of an indented block.</summary>
internal partial class CodeWriter
{
    public CodeWriter Append(string text) => Write(text, false);

    /// <summary>Ends the current line and writes <paramref name="count"/> - 1 empty lines.</summary>
    public CodeWriter Append(int count) => NewLine(count);

    /// <summary>Closes the block that Indent(1) opened.</summary>
    public CodeWriter EndBlock() => Unindent(1);
}
