/// <summary>
/// The CodeWriter calls of the Cx code model's nodes (types, expressions, literals, comments and
/// declarations): tokens, lists, groups and sections in which no line break is made.
/// </summary>
internal partial class CodeWriter
{
    /// <summary>Writes <paramref name="text"/>; see <see cref="Write(string, bool)"/>.</summary>
    public CodeWriter WriteCode(string text, bool breakable) => Write(text, breakable);

    /// <summary>Starts a section written as it is (see <see cref="BeginVerbatim"/>); <see cref="WriteSeparator()"/> ends it.</summary>
    public CodeWriter WriteCode(bool isVerbatim) => BeginVerbatim(isVerbatim);

    public CodeWriter WriteCode(int levels) => Unindent(levels);

    /// <summary>Opens a type parameter list: "&lt;", closed by <see cref="EndList"/>.</summary>
    public CodeWriter WriteCode() => OpenAngle();

    /// <summary>Ends the section that the last <see cref="WriteCode(bool)"/> started.</summary>
    public CodeWriter WriteSeparator() => EndVerbatim();

    public CodeWriter WriteSeparator(bool breakable) => Comma(breakable);

    public CodeWriter WriteSeparator(int levels) => Indent(levels);

    public CodeWriter WriteSpace(bool breakable) => Space(breakable);

    /// <summary>Opens a parameter list: "(", closed by <see cref="EndList"/>.</summary>
    public CodeWriter WriteSpace() => OpenParen();

    public CodeWriter WriteNewLine(int count) => NewLine(count);

    public CodeWriter WriteComma(bool breakable) => Comma(breakable);

    /// <summary>Opens an attribute list: "[", closed by <see cref="EndList"/>.</summary>
    public CodeWriter BeginList() => OpenBracket();

    public CodeWriter EndList() => Close();

    /// <summary>Ends the lines of a comment: the next output starts on a line of its own.</summary>
    public CodeWriter EndComment() => EnsureNewLine();

    public CodeWriter OpenParenthesis() => OpenParen();

    public CodeWriter OpenQuote(string quote) => Open(quote);

    /// <summary>Closes the bracket, parenthesis, brace or quote opened last.</summary>
    public CodeWriter CloseGroup() => Close();

    public CodeWriter Dot() => Write(".", false);

    /// <summary>Starts text that is kept on one line, such as a name with its type arguments; <see cref="EndGroup"/> ends it.</summary>
    public CodeWriter BeginGroup(bool isVerbatim) => BeginVerbatim(isVerbatim);

    public CodeWriter EndGroup() => EndVerbatim();

    /// <summary>Starts one token, such as a quoted literal, that no line break splits; <see cref="EndToken"/> ends it.</summary>
    public CodeWriter BeginToken(bool isVerbatim) => BeginVerbatim(isVerbatim);

    public CodeWriter EndToken() => EndVerbatim();

    /// <summary>Ends an open line (same as <see cref="EnsureNewLine"/>).</summary>
    public CodeWriter FinishLine() => EnsureNewLine();

    /// <summary>Closes the brace opened by <see cref="OpenBrace"/>.</summary>
    public CodeWriter CloseBrace() => Close();
}
