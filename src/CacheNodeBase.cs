/// <summary>
/// Base for nodes held in a NodeArray page cache, tracking a node's block Offset, its cache slot, a
/// dirty flag, a pin count and a link to its parent. Pin and Unpin bracket each use: the first pin
/// takes the slot out of the cache with RemoveEntry, and the last unpin hands it back with
/// DiscardEntry. RegisterInCache and Unregister keep that state in step when a slot is gained or
/// lost. A node whose Offset is still negative keeps its parent pinned from SetParent until
/// Allocate gives it a block or ReleaseParent drops the link. MarkDirty flags the slot ready once,
/// and ReadFrom and WriteTo clear the flag.
/// </summary>
internal abstract class CacheNodeBase : CacheObject
{
	internal long Offset;

	internal NodeArray BlockCache;

	internal int CacheSlot;

	internal bool IsDirty;

	internal int LockCount;

	[Expression]
	internal CacheNodeBase ParentNode;

	internal int ParentIndex;

	private readonly int sourceId;

	internal BlockStorage Storage;

	internal abstract void DetachChild(int index);

	public void Pin()
	{
		if (LockCount == 0 && CacheSlot >= 0)
		{
			BlockCache.RemoveEntry(CacheSlot);
		}
		LockCount++;
	}

	public void Unpin()
	{
		LockCount--;
		if (LockCount != 0)
		{
			return;
		}
		if (CacheSlot >= 0)
		{
			BlockCache.DiscardEntry(CacheSlot);
		}
	}

	internal CacheNodeBase(long offset, BlockStorage storage, NodeArray blockCache, int sourceId)
	{
		Offset = offset;
		Storage = storage;
		BlockCache = blockCache;
		this.sourceId = sourceId;
		CacheSlot = -1;
		ParentIndex = -1;
	}

	internal void Allocate()
	{
		Offset = Storage.AllocateBlock(8192L);
		if (ParentNode != null)
		{
			ParentNode.Unpin();
		}
	}

	internal void RegisterInCache(bool keepInCache = false)
	{
		CacheSlot = BlockCache.AcquirePage(sourceId, Offset, WriteMode2.ReadWrite);
		BlockCache.nodes[CacheSlot] = this;
		if (LockCount > 0)
		{
			BlockCache.RemoveEntry(CacheSlot);
		}
		if (keepInCache)
		{
			BlockCache.SetReady(CacheSlot, true);
		}
	}

	internal void Unregister()
	{
		BlockCache.SetReady(CacheSlot, false);
		if (LockCount > 0)
		{
			BlockCache.DiscardEntry(CacheSlot);
		}
		BlockCache.nodes[CacheSlot] = null;
		CacheSlot = -1;
	}

	internal virtual void ClearNode()
	{
		BlockCache = null;
		ParentNode = null;
		ParentIndex = -1;
		Storage = null;
	}

	internal void MarkDirty()
	{
		if (!IsDirty)
		{
			IsDirty = true;
			if (CacheSlot >= 0)
			{
				BlockCache.SetReady(CacheSlot, true);
			}
		}
	}

	internal virtual void Detach()
	{
		if (ParentNode != null)
		{
			ParentNode.DetachChild(ParentIndex);
		}
		ParentNode = null;
		ParentIndex = -1;
	}

	internal void ReleaseParent()
	{
		if (ParentNode != null)
		{
			if (Offset < 0)
			{
				ParentNode.Unpin();
			}
			ParentNode = null;
			ParentIndex = -1;
		}
	}

	internal void SetParent(CacheNodeBase parent, int index)
	{
		if (Offset < 0)
		{
			parent.Pin();
		}
		ParentNode = parent;
		ParentIndex = index;
	}

	internal virtual void ReadFrom(BinaryStream stream)
	{
		IsDirty = false;
	}

	internal virtual void WriteTo(BinaryStream stream)
	{
		IsDirty = false;
	}
}
