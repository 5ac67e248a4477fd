/*
 * Keeps a persistent ordered index of T1 entries, keyed by T0 through the entry serializer, as a
 * tree of BlockIndexNode pages inside a BlockStorage. Create and Load build the map under the
 * storage lock and add it to storage.Pages. The root's file offset sits behind a BlockPointer,
 * where -1 means empty. Every read and write starts with GetRoot, which loads the root lazily
 * through the NodeArray slot registered in the constructor. Add grows the tree upward when the
 * root splits, Remove shrinks it when the root empties, and SaveRootOffset writes the offset back
 * only when it changed.
 */
using System;

#pragma warning disable 1591

internal partial class BlockMap<T0, T1>: BlockMapBase
{
	internal NodeArray slots;
	internal IKeyComparer<T1> valueSerializer;
	/// <summary>
	/// Maximum entries per node, computed in the constructor from the value serializer's Size.
	/// </summary>
	internal readonly int capacity;
	internal readonly int halfCapacity;	//capacity >> 1
	internal IEntrySerializer<T0, T1> keyConverter;
	internal CacheNodeBase root;
	internal long rootOffset;
	/// <summary>
	/// Last offset written through rootPointer, so SaveRootOffset can skip writes when nothing
	/// changed.
	/// </summary>
	private long savedRootOffset;
	private readonly BlockPointer rootPointer;
	internal int slotIndex;
	[Borrowed]  private BlockIndexDataCache<T0, T1> dataCache;

	[MemberTag] public T0 Key {get {return keyConverter.GetKey(Value);}}
	/// <summary>
	/// Follows child 0 at each level down to the leftmost leaf and returns its first value, or
	/// default when the map has no root.
	/// </summary>
	[MemberTag] public T1 Value {
		get {
			var node = GetRoot();
			if(node == null)  return default(T1);
			BlockIndexNode<T0, T1> child;
			while((child = node.LoadChild(0)) != null)  node = child;
			return node.Values[0];
		}
	}

	[Factory]
	public static BlockMap<T0, T1> Create(BlockStorage storage, IEntrySerializer<T0, T1> keys, IKeyComparer<T1> values, BlockPointer pointer)
	{
		BlockMap<T0, T1> map;
		storage.EnterExclusive();
		try {
			// Stores -1 so a later Load of the same pointer yields a map whose GetRoot returns
			// null.
			pointer.WriteValue(storage, -1);
			map = new BlockMap<T0, T1>(storage, keys, values, storage.PageBuffer, -1, pointer);
			storage.Pages.Add(map);
		} finally {  storage.ExitLock();  }
		return map;
	}

	[Factory]
	public static BlockMap<T0, T1> Open(bool create, BlockStorage storage, IEntrySerializer<T0, T1> keys, IKeyComparer<T1> values, BlockPointer pointer)
	{
		if(create)  return Create(storage, keys, values, pointer);
			else  return Load(storage, keys, values, pointer);
	}

	[Factory]
	public static BlockMap<T0, T1> Load(BlockStorage storage, IEntrySerializer<T0, T1> keys, IKeyComparer<T1> values, BlockPointer pointer)
	{
		BlockMap<T0, T1> map;
		storage.EnterLock();
		try {
			map = new BlockMap<T0, T1>(storage, keys, values, storage.PageBuffer, pointer.ReadValue(storage), pointer);
			storage.Pages.Add(map);
		} finally {  storage.ExitLock();  }
		return map;
	}

	[MemberFlag]
	public void Remove(T0 key)
	{
		ArchiveIoException.ThrowIfCannotWrite(this);
		var node = GetRoot();
		if(node==null)  return;
		// The root stays pinned until the finally block, covering both the removal and the
		// collapse below.
		node.Pin();
		try {
			node.Remove(key);
			// Collapses only while the field still refers to the node pinned above and that node
			// has no entries left. Its child 0 becomes the root, and a null child sets rootOffset
			// to -1. The old node is then recycled.
			if(root!=node)  return;
			if(node.EntryCount != 0)  return;
			SetRoot(node.LoadChild(0));
			node.Recycle();
		} finally {  node.Unpin();  }
	}

	[MemberFlag]  public void RemoveValue(T1 value)  {Remove(keyConverter.GetKey(value));}

	[MemberTag] public T1 Find(T0 key, T1 fallback=default(T1))
	{
		var node = GetRoot();
		if(node==null)  return fallback;
		return node.Get(key, fallback);
	}

	[MemberTag]
	public int CountRange(T0 from, bool fromInclusive, T0 to, bool toInclusive, Predicate2<T1> visitor=null)
	{
		var node = GetRoot();
		if(node==null)  return 0;
		return node.VisitRange(from, fromInclusive, to, toInclusive, visitor);
	}

	[MemberTag]
	public T1 Lookup(T0 key, T1 fallback=default(T1))
	{
		var node = GetRoot();
		if(node==null)  return fallback;
		return node.GetPrecedingValue(key, fallback);
	}

	[MemberTag]
	public T1 Ceiling(T0 key, T1 fallback=default(T1))
	{
		var node = GetRoot();
		if(node==null)  return fallback;
		return node.GetFollowingValue(key, fallback);
	}

	[MemberFlag]
	public void Add(T1 value)
	{
		ArchiveIoException.ThrowIfCannotWrite(this);
		var node = GetRoot();
		// The first insert into an empty map creates a single root node holding the value.
		if(node==null) {
			node = (BlockIndexNode<T0, T1>)CreateBlock();
			node.InitWithValue(value);
			SetRoot(node);
			return;
		}
		var split = node.Insert(keyConverter.GetKey(value), value);
		// A non-null result is a split-off node. A fresh root is built over it and the old root
		// using its CarriedValue, and that value is then cleared from the split node.
		if(split==null)  return;
		var newRoot = (BlockIndexNode<T0, T1>)CreateBlock();
		newRoot.InitWithChildren(split.CarriedValue, node, split);
		SetRoot(newRoot);
		split.CarriedValue = default(T1);
	}

	protected override void ReleaseResources()
	{
		if(slots!=null) {
			slots.EnterLock();
			try {
				// Unregister failures are logged rather than thrown, so disposal still clears the
				// remaining fields.
				slots.UnregisterSource(slotIndex, false);
			} catch(ArchiveIoException ex) {
				if(Logger.IsEnabled(DisposableBase.TypeTag))  Logger.LogError(DisposableBase.TypeTag, ex);
			} finally {  slots.ExitLock();  }
			slots = null;
		}
		keyConverter = null;
		valueSerializer = null;
		root = null;
		dataCache = null;
		base.ReleaseResources();
	}

	internal BlockMap(BlockStorage storage, IEntrySerializer<T0, T1> keys, IKeyComparer<T1> values, NodeArray nodeArray, long offset, BlockPointer pointer): base(storage)
	{
	 // Any failure disposes the partly built map before the exception is rethrown.
	 try {
		keyConverter = keys;
		valueSerializer = values;
		slots = nodeArray;
		rootOffset = offset;
		rootPointer = pointer;
		// Entries per node are 8180 / (value size + 8), with a minimum of 3. For example, a
		// 16-byte value gives 340 entries and a halfCapacity of 170.
		int count = 8180 / (values.Size + 8);
		if(count < 3)  count = 3;
		halfCapacity = count >> 1;
		capacity = count;
		savedRootOffset = offset;
		dataCache = new BlockIndexDataCache<T0, T1>(storage, this, nodeArray, blockPool);
		slotIndex = nodeArray.RegisterSource(dataCache);
	 } catch(System.Exception) {  Dispose();  throw;  }
	}

	internal BlockIndexNode<T0, T1> GetRoot()
	{
		if(root!=null)  return (BlockIndexNode<T0, T1>)root;
		if(rootOffset==-1)  return null;
		root=LoadBlock(rootOffset);
		return (BlockIndexNode<T0, T1>)root;
	}

	internal override void SaveRootOffset()
	{
		slots.InvalidateSource(slotIndex);
		// Reads the live root's Offset at save time instead of rootOffset, which SetRoot captured
		// when the root was assigned.
		long offset = (root!=null) ? root.Offset : rootOffset;
		if(savedRootOffset != offset)  rootPointer.WriteValue(storage, savedRootOffset = offset);
	}

	internal BlockIndexNode<T0, T1> LoadBlock(long offset)
	{
		var node = slots.nodes[slots.AcquirePage(slotIndex, offset, WriteMode2.None)];
		// A null slot after AcquirePage is reported as a storage error.
		if(node==null)  throw BlockStorage.CreateError("BlockIndex.NodeGet", this);
		return (BlockIndexNode<T0, T1>)node;
	}

	internal override CacheNodeBase CreateBlock(long offset=-1)
	{
		CacheNodeBase node;
		// A negative offset means a brand-new node: it starts at -1 and is queued in
		// storage.pendingWrites. Otherwise a node for an existing offset is registered in the
		// cache.
		if(offset<0) {
			node = new BlockIndexNode<T0, T1>(this, -1);
			storage.pendingWrites.Enqueue((BlockIndexNode<T0, T1>)node);
		}
		else {
			node = new BlockIndexNode<T0, T1>(this, offset);
			((BlockIndexNode<T0, T1>)node).RegisterInCache(false);
		}
		return node;
	}

	private void SetRoot(BlockIndexNode<T0, T1> node)
	{
		root = node;
		if(node==null) {rootOffset=-1;  return;}
		rootOffset = node.Offset;
		node.ReleaseParent();
	}
}

internal abstract partial class BlockMapBase: DisposableBase, IDataStream, IFileSeekable, ErrorContext
{
	[Borrowed]  protected ObjectPool<MemoryDataStream> blockPool;
	internal BlockStorage storage;

	[MemberFlag]  public abstract void Commit();
	internal abstract void SaveRootOffset();
	internal abstract CacheNodeBase CreateBlock(long offset=-1);
	public bool IsAlive {get {return true;}}
	public bool IsOpen {get {return storage.IsModified;}}
	public FilePath LockMode {get {return storage.Context;}}

	protected BlockMapBase(BlockStorage blockStorage): base(false)
	{
		storage = blockStorage;
		// Each map takes its own stream pool from the shared lazy default, and ReleaseResources
		// disposes it if one was obtained.
		blockPool = (ObjectPool<MemoryDataStream>)StorageDefaults.PoolLazy.GetInstance().TryAcquire();
	}

	protected override void ReleaseResources()
	{
		if(blockPool!=null) {  blockPool.Dispose();  blockPool=null;}
		storage=null;
		base.ReleaseResources();
	}
}

internal sealed class NodeArray : DataCache
{
	internal CacheNodeBase[] nodes;

	/// <summary>
	/// Runs when the cache drops a page. The slot is cleared first, and a node still attached to a
	/// block cache is then detached and emptied.
	/// </summary>
	protected override void OnPageEvicted(int page)
	{
		CacheNodeBase node;
		if((node=nodes[page])==null)  return;
		nodes[page]=null;
		if(node.BlockCache==null)  return;
		node.Detach();
		node.ClearNode();
	}
	protected override void ReleaseResources()
		{nodes=null;  base.ReleaseResources();}
	internal NodeArray(int size): base(size)  {nodes=new CacheNodeBase[size];}
}
