internal sealed partial class ParamNode
{
    MethodName PrimitiveType.ReferenceName => name;

    ContractExpression IHeaderProvider.Header => contract;

    DocBlockContent IMarkerSource.Marker => content;

    /// <summary>Renders this instance as a <c>param</c> element.</summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.EnsureNewLine();
        writer.Open("<param", "</param>")
            .TextSpace(true)
            .WriteText("name", false)
            .WriteText("=", false)
            .Open("\"")
            .WriteText(name.ToString(), false)
            .Close()
            .WriteText(">", false)
            .NewLine(1)
            .Indent(1);
        if (contract != null)
        {
            contract.Emit(writer, settings);
            writer.TextSpace(true);
            SymbolNode.GetWhitespaceItem(settings).MarkPending();
        }
        content.Emit(writer, settings);
        writer.EnsureNewLine().Unindent(1).Close();
    }
}
