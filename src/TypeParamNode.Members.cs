internal sealed partial class TypeParamNode
{
    MethodName PrimitiveType.ReferenceName => name;

    DocBlockContent IMarkerSource.Marker => content;

    /// <summary>Renders this instance as a <c>typeparam</c> element.</summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.EnsureNewLine();
        writer.Open("<typeparam", "</typeparam>")
            .TextSpace(true)
            .WriteText("name", false)
            .WriteText("=", false)
            .Open("\"")
            .WriteText(name.ToString(), false)
            .Close()
            .WriteText(">", false)
            .NewLine(1)
            .Indent(1);
        content.Emit(writer, settings);
        writer.EnsureNewLine().Unindent(1).Close();
    }
}
