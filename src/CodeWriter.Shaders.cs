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
}
