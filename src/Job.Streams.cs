internal sealed partial class Job
{
    private bool isDaemon;

    /// <summary>
    /// Whether the job's thread runs in the background, so that it does not keep the process
    /// alive; applied to the thread as soon as it exists.
    /// </summary>
    public bool IsDaemon
    {
        get => thread != null ? thread.IsBackground : isDaemon;
        set
        {
            isDaemon = value;
            if (thread != null)
                thread.IsBackground = value;
        }
    }
}
