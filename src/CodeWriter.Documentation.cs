/// <summary>The names the Asciidoc content visitor writes with.</summary>
internal partial class CodeWriter
{
    public CodeWriter Append(string text, bool breakable) => Write(text, breakable);

    public CodeWriter AppendOpenBracket() => OpenBracket();

    public CodeWriter AppendCloseBracket() => Close();

    public CodeWriter AppendDot() => Dot();
}
