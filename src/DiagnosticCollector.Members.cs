internal sealed partial class DiagnosticCollector
{
    /// <summary>
    /// Adds one diagnostic; the list is sorted again on the next read of AllResults.
    /// </summary>
    public void Add(Diagnostic diagnostic)
    {
        list.Add(diagnostic);
        ordered = false;
    }

    /// <summary>
    /// Reports with the message of the calling [Rule] method.
    /// </summary>
    internal void Report(ContextBase node, bool showSource, DiagnosticSeverity severity)
    {
        CreateInspectionError(node, showSource, severity, MessageType());
    }

    internal void Report(ContextBase node, bool showSource, DiagnosticSeverity severity, string message)
    {
        CreateInspectionError(node, showSource, severity, message);
    }

    internal void Report(ContextBase node, bool showSource, DiagnosticSeverity severity, string message, params object[] args)
    {
        CreateInspectionError(node, showSource, severity, string.Format(message, args));
    }

    internal void Report(ContextBase node, string location, DiagnosticSeverity severity, string message)
    {
        CreateInspectionError(node, location, severity, message);
    }
}
