/// <summary>The name the background image reader uses for the daemon flag.</summary>
internal sealed partial class Job
{
    /// <summary>Same as <see cref="IsDaemon"/>.</summary>
    public bool IsBackground
    {
        get => IsDaemon;
        set => IsDaemon = value;
    }
}
