/// <summary>
/// How important a log message is, from the most to the least.
/// </summary>
internal enum LogVerbosity
{
    Error,
    Warning,
    Info
}
