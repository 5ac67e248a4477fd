internal enum DiagnosticKind
{
    Error,
    Warning
}
