/// <summary>A nesting update lock: locked from the first BeginUpdate until the matching EndUpdate.</summary>
internal sealed class StateStore
{
    private int depth;

    public bool IsLocked => depth > 0;

    public bool aizx => IsLocked;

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

    public void __n61a23fd1089f683c00b6f4b9() => BeginUpdate();

    public void __n78b255132c3d0cd65db1d638() => EndUpdate();
}
