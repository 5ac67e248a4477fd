internal sealed partial class ExceptionNode
{
    /// <summary>Renders this instance as an <c>exception</c> element.</summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.EnsureNewLine();
        writer.Open("<exception", "</exception>")
            .TextSpace(true)
            .WriteText("cref", false)
            .WriteText("=", false)
            .Open("\"")
            .WriteText(cref.ToString(), false)
            .Close()
            .WriteText(">", false)
            .NewLine(1)
            .Indent(1);
        content.Emit(writer, settings);
        writer.EnsureNewLine().Unindent(1).Close();
    }
}
