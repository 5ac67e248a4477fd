internal sealed partial class BufferWriter
{
    /// <summary>Starts a bound pass: the next write locks and clears the target.</summary>
    public void AcquireLock()
    {
        ResetBound();
    }

    /// <summary>Ends the pass, flushing the target if it was locked.</summary>
    public void ReleaseLock()
    {
        Release();
    }
}
