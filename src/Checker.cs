/// <summary>
/// An analysis rule: inspects a context and adds what it finds to the collector.
/// </summary>
internal interface Checker<T>
{
    void Analyze(T context, DiagnosticCollector result);
}
