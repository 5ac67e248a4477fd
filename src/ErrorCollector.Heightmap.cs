/// <summary>ErrorCollector members that the heightmap configuration uses.</summary>
internal partial class ErrorCollector
{
    /// <summary>The collected diagnostics as a configuration state.</summary>
    public ConfigState Errors => Result;

    /// <summary>Reports a diagnostic for the named field.</summary>
    public void AddForField(string name, Diagnostic2 diagnostic, ExpressionNode at) => Add(name, diagnostic, at);
}
