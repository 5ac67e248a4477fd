/// <summary>
/// Cache policy that keeps every entry; when a slot leaves state 0 or 1 its binder slot is
/// released, and LiveCount counts slots in those states.
/// </summary>
sealed class BlockCachePolicy : ISlot<BlockKey>
{
	readonly IResourceBinder binder;
	internal int LiveCount;
	public bool ShouldKeep(int slot, bool pinned)
	{
		return true;
	}
	public void OnMoved(int slot, int oldState, BlockKey oldKey, int newState, BlockKey newKey)
	{
		if (oldState == 0 || oldState == 1)
		{
			binder.Release(slot);
			LiveCount--;
		}
		if (newState == 0 || newState == 1)
		{
			LiveCount++;
		}
	}
	internal BlockCachePolicy(IResourceBinder binder)
	{
		this.binder = binder;
	}
}
