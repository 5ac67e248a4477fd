/// <summary>
/// Forwards index writes, flushes and mesh visits to every started child counter.
/// </summary>
internal sealed class IndexComposite : Composite<IBufferedCounter>, IBufferedCounter
{
    public void WriteIndices(int[] indices, int count)
    {
        // Uses the snapshot, which is refreshed only by ReadCount.
        foreach (IBufferedCounter child in snapshot)
        {
            if (StateExtensions.IsStarted(child))
            {
                child.WriteIndices(indices, count);
            }
        }
    }

    public void Flush()
    {
        foreach (IBufferedCounter child in snapshot)
        {
            if (StateExtensions.IsStarted(child))
            {
                child.Flush();
            }
        }
    }

    /// <summary>The sum of the started children's totals.</summary>
    public long ReadTotal()
    {
        long total = 0L;
        foreach (IBufferedCounter child in snapshot)
        {
            if (StateExtensions.IsStarted(child))
            {
                total += child.ReadTotal();
            }
        }

        return total;
    }

    public void Visit(Mesh mesh)
    {
        foreach (IBufferedCounter child in snapshot)
        {
            if (StateExtensions.IsStarted(child))
            {
                child.Visit(mesh);
            }
        }
    }
}
