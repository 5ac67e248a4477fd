/// <summary>A nesting update lock: locked from the first BeginUpdate until the matching EndUpdate.</summary>
internal sealed class StateStore
{
    private int depth;

    public bool IsLocked => depth > 0;

    public void BeginUpdate()
    {
        depth++;
    }

    /// <summary>Releases one BeginUpdate; extra calls leave the store unlocked.</summary>
    public void EndUpdate()
    {
        if (depth > 0)
            depth--;
    }
}
