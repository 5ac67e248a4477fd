/// <summary>
/// BlockEntry is an immutable tile record holding a key, a stored location and length, a reference
/// count and a Packed marker; any negative key or location becomes -1, and each With method copies
/// it with one field changed. BlockCache keeps one entry and one HeightmapRegion per slot in
/// parallel arrays and drops both when a page is evicted.
/// </summary>
[Tag]
[Flag]
internal struct BlockEntry
{
	public readonly int
		refCount;

	public readonly long
		Key;

	public readonly long
		Location;

	public readonly int
		Length;

	public readonly int
		Packed;


	public bool
		IsLoaded	=>	Key >= 0L && !(Location < 0L);

	public bool
		IsEmpty
			=>	Key < 0L;


	public BlockEntry
		WithRefCount (int count)
			=>	new BlockEntry (Key, Location,
								Length, count,
								Packed);

	public BlockEntry
		WithLocation (long location, int length)
			=>	new BlockEntry (Key, location,
								length, refCount,
								Packed);

	public BlockEntry
		WithPacked (int packed)
			=>	new BlockEntry (Key, Location,
								Length, refCount,
								packed);


	internal BlockEntry
		(long	key,
		 long	location	= -1L,
		 int	length		= 0,
		 int	count		= 0,
		 int	packed		= 0)
	{
		Key			= key < 0L ? -1L : key;
		Location	= location < 0L ? -1L : location;
		Length		= length;
		refCount	= count;
		Packed		= packed;
	}


	internal static readonly BlockEntry Invalid = new BlockEntry (-1L, -1L, 0, 0, 0);
}

internal sealed class BlockCache : DataCache
{
	internal BlockEntry []			entries;
	internal HeightmapRegion []		buffers;


	protected override void
		OnPageEvicted (int	slot)
	{
		ReleaseBuffer (slot);

		entries [slot] = BlockEntry.Invalid;
	}


	protected override void
		ReleaseResources ()
	{
		buffers = null;
		entries = null;

		base.ReleaseResources ();
	}

	/// <summary>
	/// A page's cost is the byte size of its region.
	/// </summary>
	protected override int
		ComputePageCost
			(int	slot)
		=>	(int) ArrayUtil.ByteSize (buffers [slot]);


	internal
		BlockCache
			(int	capacity)

			:	base (capacity)

	{
		buffers = new HeightmapRegion [capacity];
		entries = new BlockEntry [capacity];

		// Every slot starts as Invalid, because a default BlockEntry has key 0, which IsEmpty
		// would treat as a real tile.
		for (int i = 0; i < entries.Length; i++)
			entries [i] = BlockEntry.Invalid;
	}

	internal void
		ReleaseBuffer (int	slot)
	{
		HeightmapRegion buffer = buffers [slot];

		// The slot is cleared before its region is recycled.
		buffers [slot] = null;

		if (buffer != null)
			buffer.Recycle ();
	}
}
