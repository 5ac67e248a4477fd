/// <summary>
/// The names under which the streams, caches and file systems take and release a ThreadLock.
/// </summary>
internal sealed partial class ThreadLock
{
    /// <summary>
    /// Leaves the process-wide lock taken with the static Enter.
    /// </summary>
    public static void Leave() => Exit(true);

    public void EnterLock() => Enter();

    public void ExitLock() => Exit();

    public void Using() => Enter();

    public void Done() => Exit();

    public void Yield(int milliseconds) => Wait(milliseconds);

    public void SignalWaiters() => PulseAll();

    public void ReleaseWaiters() => PulseAll();
}
