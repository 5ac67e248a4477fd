/*
 * Connects a page cache to the block index. LoadPage reads an 8192-byte block from BlockStorage
 * into a pooled stream, builds a BlockIndexNode from it and stores it in the NodeArray slot.
 * StorePage serialises the node in a slot back to its block offset. DetachPage unlinks a cached
 * node from its parent and tree, and CanReleasePage answers false for every slot. Each transfer
 * takes a stream from the pool under its lock and returns it afterwards.
 */
using System;

internal sealed class BlockIndexDataCache<TKey, TValue> : IBitWriter
{
	private readonly NodeArray slots;

	private readonly BlockMap<TKey, TValue> tree;

	private readonly ObjectPool<MemoryDataStream> streamPool;

	private readonly BlockStorage storage;

	public void DetachPage(int slot, bool force)
	{
		CacheNodeBase node;
		// An empty slot is left alone; force has no effect here.
		if ((node = slots.nodes[slot]) != null)
		{
			node.Detach();
		}
	}

	/// <summary>
	/// Fills the slot from a full 8192-byte block read little-endian, so the node's shape must match
	/// WriteTo's layout exactly.
	/// </summary>
	public void LoadPage(int slot, int sourceId, long offset, int size)
	{
		MemoryDataStream stream = streamPool.TakeLocked();
		storage.ReadRaw(offset, 0L, stream.Buffer, 0, 8192);
		stream.Position = 8192L;
		stream.SwitchToRead();
		stream.Endianness = ByteOrder.LittleEndian;
		CacheNodeBase node = new BlockIndexNode<TKey, TValue>(tree, offset);
		node.ReadFrom(stream);
		streamPool.ReturnLocked(stream);
		node.CacheSlot = slot;
		slots.nodes[slot] = node;
	}

	public bool CanReleasePage(int slot, bool force)
	{
		return false;
	}

	public void StorePage(int slot, int sourceId, long offset, bool release)
	{
		MemoryDataStream stream = streamPool.TakeLocked();
		CacheNodeBase node = slots.nodes[slot];
		if (node == null)
		{
			TinmanException.Report("BlockIndex_DataCacheObject.CacheWritePage", null);
			return;
		}
		node.WriteTo(stream);
		storage.WriteRaw(offset, 0L, stream.Buffer, 0, 8192);
		streamPool.ReturnLocked(stream);
	}

	internal BlockIndexDataCache(BlockStorage storage, BlockMap<TKey, TValue> tree, NodeArray slots, ObjectPool<MemoryDataStream> streamPool)
	{
		this.storage = storage;
		this.tree = tree;
		this.slots = slots;
		this.streamPool = streamPool;
	}
}
