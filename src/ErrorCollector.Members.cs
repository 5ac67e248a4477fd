/// <summary>ErrorCollector members that use <see cref="ConfigState"/>.</summary>
internal partial class ErrorCollector
{
    /// <summary>The collected diagnostics as a parse or configuration state.</summary>
    public ConfigState State => new ConfigState(items.ToArray());
}
