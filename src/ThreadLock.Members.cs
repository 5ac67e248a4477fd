using System.Threading;

internal sealed partial class ThreadLock
{
    /// <summary>
    /// Enters the process-wide lock (the static Enter).
    /// </summary>
    public static void lat()
    {
        Enter(true);
    }

    /// <summary>
    /// Leaves the process-wide lock (the static Exit).
    /// </summary>
    public static void lau()
    {
        Exit(true);
    }

    /// <summary>
    /// Takes this lock (the same as Enter).
    /// </summary>
    public void Lock()
    {
        Enter();
    }

    /// <summary>
    /// Releases this lock (the same as Exit).
    /// </summary>
    public void Unlock()
    {
        Exit();
    }

    /// <summary>Takes this lock for an access (the same as Enter).</summary>
    public void BeginAccess()
    {
        Enter();
    }

    /// <summary>Ends an access (the same as Exit).</summary>
    public void EndAccess()
    {
        Exit();
    }
}

internal sealed partial class ThreadLock
{
    /// <summary>Wakes the threads waiting on this lock (PulseAll); the caller holds the lock.</summary>
    public void Signal() => PulseAll();

    /// <summary>Whether the calling thread holds this lock.</summary>
    public bool IsHeld => Monitor.IsEntered(this);
}
