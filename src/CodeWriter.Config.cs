/// <summary>CodeWriter members used by the config language's nodes and values to print themselves as source.</summary>
internal partial class CodeWriter
{
    public CodeWriter Write(CodeNode node, ScopedSettings settings)
    {
        node.WriteTo(this, settings);
        return this;
    }

    /// <summary>Ends a statement with a semicolon.</summary>
    public CodeWriter Break(bool breakable) => Semicolon(breakable);

    /// <summary>Starts <paramref name="count"/> new lines.</summary>
    public CodeWriter Break(int count) => NewLine(count);

    /// <summary>A place where the line may break when it gets too long.</summary>
    public CodeWriter NewLine(bool breakable) => Space(breakable);

    public CodeWriter WriteNewLine() => NewLine(1);

    /// <summary>Writes the text, then ends the line.</summary>
    public CodeWriter WriteLine(string text) => Write(text, false).NewLine(1);

    /// <summary>Starts <paramref name="count"/> new lines, indented to the current level.</summary>
    public CodeWriter WriteIndent(int count) => NewLine(count);

    public CodeWriter Separator(bool breakable) => Comma(breakable);

    public CodeWriter Outdent(int levels) => Unindent(levels);

    public CodeWriter IncrementTab(int levels) => Indent(levels);

    public CodeWriter DecrementTab(int levels) => Unindent(levels);

    /// <summary>Opens the parenthesis of an object or call; closed by <see cref="CloseParenthesis"/>.</summary>
    public CodeWriter OpenCall() => OpenParen();

    /// <summary>Opens an object's parenthesis, where operands start again at the lowest precedence.</summary>
    public CodeWriter ClearPrecedence() => OpenParen();

    public CodeWriter CloseParenthesis() => Close();

    public CodeWriter WriteOpenIndexer() => OpenBracket();

    public CodeWriter WriteCloseIndexer() => Close();

    public CodeWriter CloseBracket() => Close();

    /// <summary>Opens a group with no brackets; <see cref="Close"/> ends it.</summary>
    public CodeWriter Open() => Open("", "");

    /// <summary>Opens the braces of a declaration's condition; closed by <see cref="Close"/>.</summary>
    public CodeWriter OpenBraces() => Open("{", "}");
}
