/// <summary>
/// Base of the log targets that write messages to a file.
/// </summary>
internal abstract class LogTargetBase : FileKey
{
    private readonly object writeLock = new object();

    public abstract bool IsSameFile(FileKey key);

    /// <summary>
    /// How often a write is tried while the file is held elsewhere.
    /// </summary>
    protected abstract int MaxAttempts { get; }

    protected abstract void Write(string message, LogVerbosity verbosity);

    /// <summary>
    /// Writes one message; writes from several threads are made one after another.
    /// </summary>
    public void Post(string message, LogVerbosity verbosity)
    {
        lock (writeLock)
        {
            Write(message, verbosity);
        }
    }
}
