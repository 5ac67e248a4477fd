internal sealed partial class Job
{
    /// <summary>The error the work failed with, or null.</summary>
    public ErrorInfo Error => Fault;

    /// <summary>True once a stop was requested, that is from work done (state 3) on.</summary>
    internal bool IsStopRequested => state >= 3;

    /// <summary>Requests the job to stop; with wait, blocks until it is done (see Join).</summary>
    public bool Stop(bool wait) => Join(wait);
}
