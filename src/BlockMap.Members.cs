internal partial class BlockMap<T0, T1>
{
    /// <summary>
    /// Empties the map for a compaction of its storage: cached nodes are dropped without being
    /// written back and the map starts over with no entries. The storage's own index maps restart
    /// at their fixed root blocks (offset index at 0, extent index at 8192), where the storage
    /// writes their new roots; any other map restarts with no root.
    /// </summary>
    public override void Commit()
    {
        slots.UnregisterSource(slotIndex, true);
        slotIndex = slots.RegisterSource(dataCache);
        root = null;
        long offset = ReferenceEquals(this, storage.OffsetIndex) ? 0L : ReferenceEquals(this, storage.ExtentIndex) ? 8192L : -1L;
        rootOffset = savedRootOffset = offset;
        rootPointer.WriteValue(storage, offset);
    }
}
