/// <summary>Severity of a diagnostic, from lowest to highest (ranges are counted by comparing).</summary>
internal enum DiagnosticSeverity
{
    None,
    Suggestion,
    Info,
    Warning,
    Error,
    Fatal
}
