internal sealed partial class ParamNode
{
    MethodName PrimitiveType.ReferenceName => name;

    ContractExpression IHeaderProvider.Header => contract;

    DocBlockContent IMarkerSource.Marker => content;

    /// <summary>Renders this instance as a <c>param</c> element.</summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.lwg();
        writer.lvy("<param", "</param>")
            .lwb(true)
            .lvy("name", false)
            .lvy("=", false)
            .lvz("\"")
            .lvy(name.ToString(), false)
            .lwd()
            .lvy(">", false)
            .lwa(1)
            .lvz(1);
        if (contract != null)
        {
            contract.Emit(writer, settings);
            writer.lwb(true);
            SymbolNode.GetWhitespaceItem(settings).MarkPending();
        }
        content.Emit(writer, settings);
        writer.lwg().lvy(1).lwd();
    }
}
