/// <summary>ErrorCollector members that the pyramid configuration uses.</summary>
internal partial class ErrorCollector
{
    /// <summary>Reports a diagnostic for the named field.</summary>
    public void AddField(string name, Diagnostic2 diagnostic, ExpressionNode at) => Add(name, diagnostic, at);
}
