/// <summary>
/// Progress of a running operation as seen by a watcher that polls it.
/// </summary>
internal interface IOperationStatus
{
    ErrorInfo Error { get; }
    int Percent { get; }
    double Elapsed { get; }
    double Remaining { get; }
    double Estimate { get; }
    bool Poll();
}
