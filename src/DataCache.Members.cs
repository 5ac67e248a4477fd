internal abstract partial class DataCache
{
    public void Enter() => EnterLock();

    public void Exit() => ExitLock();

    /// <summary>The number of cache slots.</summary>
    public int SlotCount => capacity;

    /// <summary>The page key held by a slot for the source, or -1 when the slot holds another source's page.</summary>
    public long KeyAt(int source, int slot) => FindPageKey(source, slot);

    /// <summary>Drops the cached page so that the next access loads it from the source again.</summary>
    public void Fetch(int source, long key) => EvictPage(source, key);
}
