internal sealed partial class ExceptionNode
{
    /// <summary>Renders this instance as an <c>exception</c> element.</summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.lwg();
        writer.lvy("<exception", "</exception>")
            .lwb(true)
            .lvy("cref", false)
            .lvy("=", false)
            .lvz("\"")
            .lvy(cref.ToString(), false)
            .lwd()
            .lvy(">", false)
            .lwa(1)
            .lvz(1);
        content.Emit(writer, settings);
        writer.lwg().lvy(1).lwd();
    }
}
