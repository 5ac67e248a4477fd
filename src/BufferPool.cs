/// <summary>
/// Caches returned buffers for reuse, matched on top, width and the kind from GetKind, with all
/// deque work under one lock. Rent takes a matching cached buffer, normalizes it and passes it to
/// Reclaim, or else falls back to Allocate. Return appends square buffers at the back and evicts
/// oldest entries from the front through Release. After ReleaseResources the lock is null, so Rent
/// always allocates and Return keeps nothing.
/// </summary>
internal abstract class BufferPool : DisposableBase
{
	#region Operations

	[Synchronized]
	public IBoundedLayout Rent(int top, int width, int kind = 0)
	{
		ThreadLock threadLock;

		if ((threadLock = sync) != null)
		{
			threadLock.Enter();

			try
			{
				IBoundedLayout result = null;
				int count = cache.Length;

				// Each entry is inspected once. Mismatches rotate to the front, the first match
				// becomes the result, and a second match goes back to the end and stops the scan.
				while (count-- > 0)
				{
					IBoundedLayout buffer = cache.RemoveLast();

					if (buffer.Top != top || buffer.Width != width || GetKind(buffer) != kind)
					{
						cache.AddFirst(buffer);
					}
					else
					{
						if (result != null)
						{
							cache.AddLast(buffer);
							break;
						}

						cachedBytes -= (int)buffer.SizeInBytes;
						buffer.Normalize();
						Reclaim(buffer);
						result = buffer;
					}
				}

				if (result != null)
				{
					return result;
				}
			}
			finally
			{
				threadLock.Exit();
			}
		}

		return Allocate(top, width, kind);
	}

	[Synchronized]
	public void Return(IBoundedLayout buffer)
	{
		if (!buffer.IsSquare)
		{
			return;
		}

		// With capacity 1000, a 1400-byte buffer gives 1050 and is refused, while 1300 gives 975
		// and is cached; the byte limit below then evicts until at most 1000 remain, which can
		// remove the buffer just added.
		if (buffer.SizeInBytes * 3L / 4L > capacity)
		{
			return;
		}

		ThreadLock threadLock;

		if ((threadLock = sync) == null)
		{
			return;
		}

		threadLock.Enter();

		try
		{
			int count = cache.Length;

			cache.AddLast(buffer);
			count++;
			cachedBytes += (int)buffer.SizeInBytes;

			// At most 256 entries are kept, and this limit is applied before the byte limit.
			while (count > 256)
			{
				IBoundedLayout oldest = cache.RemoveFirst();
				cachedBytes -= (int)oldest.SizeInBytes;
				count--;
				Release(oldest);
			}

			while (cachedBytes > capacity)
			{
				IBoundedLayout oldest = cache.RemoveFirst();
				cachedBytes -= (int)oldest.SizeInBytes;
				Release(oldest);
			}
		}
		finally
		{
			threadLock.Exit();
		}
	}

	#endregion

	#region Fields

	private IDeque<IBoundedLayout> cache;
	private readonly int capacity;
	private int cachedBytes;

	[Borrowed]
	private ThreadLock sync;

	#endregion

	#region Construction and Destruction

	internal BufferPool(int capacity) : base(false)
	{
		this.capacity = capacity;
		sync = new ThreadLock();
		cache = new Deque<IBoundedLayout>(256);
	}

	protected override void ReleaseResources()
	{
		if (sync != null)
		{
			ThreadLock threadLock = sync;
			threadLock.Enter();

			try
			{
				while (cache.Length > 0)
				{
					Release(cache.RemoveFirst());
				}

				cachedBytes = 0;
			}
			finally
			{
				threadLock.Exit();
			}

			sync.Dispose();
			sync = null;
		}

		cache = null;
		base.ReleaseResources();
	}

	#endregion

	#region Methods

	protected abstract void Reclaim(IBoundedLayout buffer);

	protected abstract IBoundedLayout Allocate(int top, int width, int kind);

	[Hook]
	protected virtual void Release(IBoundedLayout buffer)
	{
	}

	[Hook]
	protected virtual int GetKind(IBoundedLayout buffer)
	{
		// The default kind 0 leaves top and width as the only match keys.
		return 0;
	}

	#endregion
}
