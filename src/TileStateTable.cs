internal sealed partial class TileStateTable : SlotTable<ColorBuffer>
{
    /// <summary>
    /// State per slot, reset to None whenever its page is evicted.
    /// </summary>
    internal Result[] slotStates;

    protected override void OnPageEvicted(int index)
    {
        base.OnPageEvicted(index);
        slotStates[index] = Result.None;
    }

    protected override void ReleaseResources()
    {
        slotStates = null;
        base.ReleaseResources();
    }

    protected override void OnItemReleased(ColorBuffer obj)
    {
        obj.MarkDirty();
    }

    internal TileStateTable()
        : base(8192, 0L)
    {
        slotStates = new Result[SlotCount];
    }

    [MemberTag]
    internal void MarkDirty(int page, TileVisit visit)
    {
        for (int i = 0; i < SlotCount; ++i)
        {
            // Negative keys are skipped; every other slot whose unpacked key the visit includes is
            // fetched again.
            long key = this.KeyAt(page, i);
            if (key >= 0L && visit.Includes(PatchKey.FromPacked(key)))
            {
                Fetch(page, key);
            }
        }
    }
}
