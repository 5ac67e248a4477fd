internal sealed partial class MemoryDataStream
{
    /// <summary>Opens the stream for writing from the start (EnsureCapacity).</summary>
    public void Begin() => EnsureCapacity(0);

    /// <summary>Ends writing, if still open: the written bytes become readable (SwitchToRead).</summary>
    public void End()
    {
        if (!m_readonly)
        {
            SwitchToRead();
        }
    }
}
