/// <summary>
/// Receives a diagnostic raised while a generator scans or writes sources.
/// </summary>
internal delegate void ReportHandler(Diagnostic2 message);
