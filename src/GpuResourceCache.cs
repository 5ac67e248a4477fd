using System;


/// <summary>
/// Budgeted cache of GPU resources. Parallel arrays indexed by LruCache slot hold each entry's
/// resource, its loaded state, its byte size and its last error.
/// </summary>
internal sealed partial class GpuResourceCache : DisposableBase, IResourceSet, Disposable, IDisposableResource, IDisposable, IEventRegistry, ConfigBase
{
	public int UsedMegabytes
	{
		get { return (int) ( ( usedBytes + 1048577L ) >> 20 ); }
	}

	public int TotalMegabytes
	{
		get { return (int) ( budgetBytes >> 20 ); }
	}

	public int Generation
	{
		get
		{
			// The generation advances at most once per read, however many changes happened since
			// the last read.
			if( dirty )
			{
				dirty = false;
				generation++;
			}

			return generation;
		}
	}


	public GpuResourceCache( RenderContext context ) : base( false )
	{
		this.context = context;
		// The budget is derived from 128 MiB (134217728) and half of Total. A budget of 0 turns
		// trimming off.
		budgetBytes = MathUtil.Max( 134217728L, context.Graphics.Factory.Total / 2L );

		// The arrays and the LRU share this capacity, so a slot index is valid in all of them.
		int capacity = 16384;
		loaded = new bool[capacity];
		resources = new IGridCell[capacity];
		sizes = new long[capacity];
		errors = new ErrorInfo[capacity];

		cache = new LruCache<IComparableKey>( loaded.Length, new EntryPolicy( loaded, resources ), null, new Equality<IComparableKey>( EqualityHelper<IComparableKey>.AreEqual ), null );
	} // GpuResourceCache()


	public void Store( string name, IComparableKey key, IGridCell resource, ErrorInfo error )
	{
		int index;
		// A key that is no longer cached has no slot to own the resource, so the resource is
		// disposed here.
		if( ( index = cache.IndexOf( key, false ) ) < 0 )
		{
			if( resource != null )
				resource.Dispose();

			return;
		}

		// Clearing first disposes any previous resource and subtracts its size before the new size
		// is added.
		ClearSlot( index );

		resources[index] = resource;
		if( resource == null )
		{
			loaded[index] = false;
			sizes[index] = 0;
		}
		else
		{
			loaded[index] = true;
			sizes[index] = resource.ByteSize;
		}
		usedBytes += sizes[index];

		errors[index] = error;
		if( error != null && Logger.mpd( Log ) )
			Logger.LogWarning( Log, error );

		Trim();
		dirty = true;
	} // Store()


	public void Flush()
	{
		for( int index = 0; index < cache.Capacity2; index++ )
		{
			if( !loaded[index] )
				continue;

			// Only loaded entries are evicted. Entries that are borrowed or empty stay in the LRU.
			cache.EvictSlot( index );
			ClearSlot( index );
		}
	} // Flush()


	/// <summary>
	///   (Internal) Returns the last error created when trying to initialize the specified resource.
	/// </summary>
	public ErrorInfo GetError( IComparableKey key )
	{
		if( key == null )
			return null;

		int index;
		if( ( index = cache.IndexOf( key, false ) ) < 0 )
			return null;

		return errors[index];
	} // GetError()


	/// <summary>
	///   (Internal) Removes the specified managed resource in the cache
	///   and releases its GPU resource.
	/// </summary>
	public void Remove( IComparableKey key )
	{
		int index;
		if( key == null || ( index = cache.IndexOf( key, false ) ) < 0 )
			return;

		cache.EvictSlot( index );
		ClearSlot( index );
		// Removing one entry also sweeps out stale entries and entries that failed.
		EvictStale();
	} // Remove()


	public IGridCell TryGetValue( IComparableKey key )
	{
		if( key == null )
			return null;

		int index;
		if( ( index = cache.IndexOf( key, true ) ) < 0 )
			return null;

		IGridCell resource;
		if( ( resource = resources[index] ) == null )
			return null;

		// Resources that are not yet started read as a miss instead of being returned half-ready.
		if( !StateExtensions.IsStarted( resource ) )
			return null;

		return resource;
	} // TryGetValue()


	public IGridCell GetOrCreate( IComparableKey key, IComparableKey fallback = null )
	{
		if( key == null )
		{
			if( fallback != null )
				return GetOrCreate( fallback );

			return null;
		}

		int index;
		if( ( index = cache.Fetch( key ) ) >= 0 )
		{
			// An entry that previously failed is not retried. The fallback is returned instead, or
			// null when there is no fallback.
			if( errors[index] != null )
				return GetOrCreate( fallback );

			IGridCell resource;
			if( ( resource = resources[index] ) == null )
				return null;

			if( !loaded[index] )
			{
				resource = (IGridCell) resource.TryAcquire();
				// When acquisition fails, the index is re-encoded as negative so the block below
				// recreates the entry in the same slot.
				if( resource == null )
					index = -1 - index;
				else
				{
					loaded[index] = true;
					sizes[index] = ArrayUtil.SizeOf( (IBufferView) resource );
					usedBytes += sizes[index];
					Trim();
				}
			}
		}

		if( index < 0 )
		{
			// A negative index n encodes free slot -1-n. For example, -3 stands for slot 2.
			index = -1 - index;
			ClearSlot( index );

			IStyleRef style;
			// Streamed keys get the fallback as a placeholder and are loaded in the background.
			// The equality check stops a key from falling back to itself.
			if( fallback != null && !fallback.Equals( key ) && ( style = key as IStyleRef ) != null && style.IsStreamed )
			{
				resources[index] = GetOrCreate( fallback );
				// The placeholder is marked not loaded, so clearing this slot never disposes a
				// resource that another slot owns.
				loaded[index] = false;
				sizes[index] = 0;

				context.Loader.Enqueue( null, key, this );
			}
			else
			{
				IGridCell created;
				try { created = key.Create( context ); }
				catch( TinmanException e )
				{
					created = null;
					// A failure is kept per slot, so later lookups go to the fallback instead of
					// retrying.
					errors[index] = e.Info;
					if( Logger.mpd( Log ) )
						Logger.LogWarning( Log, e );
				}

				resources[index] = created;
				if( created == null )
				{
					loaded[index] = false;
					sizes[index] = 0;
				}
				else
				{
					loaded[index] = true;
					sizes[index] = created.ByteSize;
				}
				usedBytes += sizes[index];
				Trim();
			}
		}

		return resources[index];
	} // GetOrCreate()


	public IGridCell Acquire( IComparableKey key )
	{
		if( key == null )
			return null;

		int index;
		if( ( index = cache.Fetch( key ) ) >= 0 )
		{
			IGridCell resource;
			Disposable disposable;
			// An entry that has failed, or that has no resource, gives null and is not created
			// again here.
			if( ( resource = resources[index] ) == null || ( disposable = resource ) == null || errors[index] != null )
				return null;

			if( !loaded[index] && !StateExtensions.IsStarted( disposable ) )
				index = -1 - index;
			else
				return resource.AsBinding();
		}

		index = -1 - index;
		ClearSlot( index );

		IGridCell created;
		try { created = key.Create( context ); }
		catch( TinmanException e )
		{
			created = null;
			errors[index] = e.Info;
			if( Logger.mpd( Log ) )
				Logger.LogWarning( Log, e );
		}

		resources[index] = created;
		// Acquired resources are recorded as borrowed. They count 0 bytes and this cache never
		// disposes them.
		loaded[index] = false;
		sizes[index] = 0;

		return created;
	} // Acquire()


	protected override void ReleaseResources()
	{
		if( cache != null )
		{
			for( int index = 0; index < resources.Length; index++ )
				ClearSlot( index );

			cache = null;
		}

		resources = null;
		loaded = null;
		sizes = null;
		errors = null;

		context = null;

		base.ReleaseResources();
	} // ReleaseResources()


	private void Trim()
	{
		// Without a budget, nothing is ever evicted.
		if( budgetBytes == 0 )
			return;

		// Stale entries and entries that failed go first, and only then are least-used entries
		// evicted until usage fits the budget.
		if( usedBytes > budgetBytes )
			EvictStale();

		while( usedBytes > budgetBytes )
		{
			int index = cache.EvictionCandidate;
			cache.EvictSlot( index );
			ClearSlot( index );
		}
	} // Trim()


	internal void EvictStale()
	{
		// Loaded entries are skipped. Only borrowed entries whose resource has failed or has not
		// started are dropped.
		for( int index = 0; index < resources.Length; index++ )
		{
			IGridCell resource;
			Disposable disposable;
			if( ( resource = resources[index] ) == null || ( disposable = resource ) == null )
				continue;

			if( loaded[index] )
				continue;

			if( errors[index] != null || !StateExtensions.IsStarted( disposable ) )
			{
				cache.EvictSlot( index );
				ClearSlot( index );
			}
		}
	} // EvictStale()


	private void ClearSlot( int index )
	{
		// Only loaded resources belong to the cache and get disposed. Borrowed ones are just
		// forgotten.
		if( loaded[index] )
		{
			Disposable disposable;
			if( ( disposable = resources[index] ) != null )
				disposable.Dispose();
		}

		resources[index] = null;
		loaded[index] = false;

		// Byte accounting stays balanced because every slot's size is subtracted exactly once,
		// here.
		usedBytes -= sizes[index];
		sizes[index] = 0;

		errors[index] = null;

		dirty = true;
	} // ClearSlot()


	public static readonly LogChannel Log = LogFactory.GetChannel( "Tinman.Engine.Rendering.ResourceCache" );

	private LruCache<IComparableKey> cache;

	private ErrorInfo[] errors;

	private IGridCell[] resources;

	private bool[] loaded;

	private long[] sizes;

	private long usedBytes;

	private long budgetBytes;

	private RenderContext context;


	private int generation;
	private bool dirty;
}
