/// <summary>
/// Forwards index writes to every started child writer.
/// </summary>
sealed class ChildBroadcaster :
    Composite<IIndexedWriter>,
    IIndexedWriter
{
    public void WriteIndices(int[] cullList, int viewCount)
    {
        // Uses the snapshot, which is refreshed only by ReadCount.
        foreach (IIndexedWriter view in snapshot)
        {
            if (StateExtensions.IsStarted(view))
            {
                view.WriteIndices(cullList, viewCount);
            }
        }
    }
}
