/// <summary>
/// One of the rules of NamingWordLists.Rules. What it checks is not part of these sources, so it
/// reports nothing.
/// </summary>
internal sealed class qj : Checker<CoreTypeRegistry>
{
    internal static readonly Checker<CoreTypeRegistry> Instance = new qj();

    private qj()
    {
    }

    public void Analyze(CoreTypeRegistry context, DiagnosticCollector result)
    {
    }
}
