/// <summary>
/// Receives the progress of a long operation: work announced (total), work done and errors.
/// </summary>
internal interface IProgress
{
    void AddTotal(long size);

    void AddDone(long size);

    void ReportError(ErrorInfo error);

    /// <summary>A sink without cancellation never asks to stop.</summary>
    bool ShouldStop => false;

    bool IsCancellationRequested => ShouldStop;

    void Begin(long total) => AddTotal(total);
    void SetTotal(long total) => AddTotal(total);
    void ReportMaximum(long total) => AddTotal(total);
    void IncreaseTotal(long total) => AddTotal(total);
    void Advance(long done) => AddDone(done);
    void Report(long done) => AddDone(done);
    void ReportIncrement(long done) => AddDone(done);
    void IncreaseDone(long done) => AddDone(done);
}
