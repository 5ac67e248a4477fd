internal sealed partial class TypeParamNode
{
    MethodName PrimitiveType.ReferenceName => name;

    DocBlockContent IMarkerSource.Marker => content;

    /// <summary>Renders this instance as a <c>typeparam</c> element.</summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.lwg();
        writer.lvy("<typeparam", "</typeparam>")
            .lwb(true)
            .lvy("name", false)
            .lvy("=", false)
            .lvz("\"")
            .lvy(name.ToString(), false)
            .lwd()
            .lvy(">", false)
            .lwa(1)
            .lvz(1);
        content.Emit(writer, settings);
        writer.lwg().lvy(1).lwd();
    }
}
