/*
 * Stores a tiled heightmap in one file: a 64-byte header, followed by blocks managed by a
 * BlockStorage. Those blocks hold the surface format, the management state, the georeference, the
 * metadata and a BlockMap from tile key to the compressed bytes of each 256 x 256 tile. Create and
 * Open build the object. Tiles pass through the shared BlockCache, whose slots LoadPage fills by
 * decompressing and StorePage writes back by re-encoding. SetBlock marks pages modified and raises
 * SaveLimit; Save then raises the header revision and rewrites changed side records. Two locks
 * guard the work: Blocks for cache slots and FileStore for file reads and writes.
 */
using System;

internal sealed partial class HeightmapDataset :

	HeightmapLodPartition, ISurfaceCanvas, ILayerCanvas, IRenderLayer, Disposable, IDisposableResource, IDisposable,
	ISourced, ILayerInfo, FlushTarget, IFactory, ICanvasOps, IOptioned, IAcquirable<ILayerCanvas>, IDictionaryStore,
	ErrorContext, IBitWriter, IEntrySerializer<long, BlockEntry>, IKeyComparer<BlockEntry>

{
	/// <summary>
	/// Header signature written first by Create and checked first by Open; any other value makes
	/// Open fail.
	/// </summary>
	private const long																FCC = 727905342138566793L;

	/// <summary>
	/// Buffer pools shared by all datasets, one per buffer size, guarded by ThreadLock in
	/// AcquirePool and ReleasePool.
	/// </summary>
	[Borrowed]
	[Allocated]
	private static IIndexedList<ByteBufferPool>										pools;

	/// <summary>
	/// Revision the next Save must reach: SetBlock sets it to Revision + 1, and StorePage stamps it
	/// into the Packed field of each entry it re-encodes.
	/// </summary>
	internal int																	SaveLimit;
	/// <summary>
	/// Revision number kept at header offset 20; Open loads it into both Revision and SaveLimit.
	/// </summary>
	internal int																	Revision;

	[Borrowed]
	private ObjectPool<ByteBuffer>													bufferPool;

	/// <summary>
	/// Byte size of pooled buffers: one 65536-byte plane per format layer plus ten percent, so 2
	/// layers give 2 * 65536 * 11 / 10 = 144179.
	/// </summary>
	private readonly int															pooledBufferSize;

	[Borrowed]
	internal BlockCache																Blocks;

	[Borrowed]
	private CachedStream															file;
	private ISurface																format;
	/// <summary>
	/// Offsets of stored side records within FileStore, -1 while a record has no block; they match
	/// the header slots at 40 (format), 24 (management), 48 (georeference) and 56 (metadata).
	/// </summary>
	private long																	formatOffset;
	private Raster																	georeference;
	private bool																	georeferenceDirty;
	private long																	georeferenceOffset;
	/// <summary>
	/// Tile keys between ReadBlockBegin and ReadBlockFinish, mapped to their cache slot, or to -1
	/// while the slot is still being acquired.
	/// </summary>
	private ConfigHashMap<long, int>												pendingBlocks;
	internal BlockMap<long, BlockEntry>												BlockMap;
	internal DatasetState															Management;
	private bool																	managementDirty;
	private long																	managementOffset;
	private DatasetInfo																metadata;
	private long																	metadataOffset;
	/// <summary>
	/// Metadata change count as of the last write; Register leaves it one behind so that Save
	/// rewrites the record.
	/// </summary>
	private int																		metadataChangeCount;
	/// <summary>
	/// Source id returned by Blocks.RegisterSource and passed on every page lookup, so this
	/// dataset's pages stay apart from other sources' pages.
	/// </summary>
	internal readonly int															CacheId;

	[Borrowed]
	internal BlockStorage															FileStore;


	public override ConfigValue
		ToConfig ()
	{
		ConfigValue config;
		// The mode entry records whether FileStore holds unsaved changes, which is what IsOpen
		// reports.
		Severity mode = IsOpen ? Severity.Error : Severity.None;

		// Square topology is described by one size; other layouts by width, height and coverage
		// layout.
		if (Topology == SwitchState.On)
			config =
				HeightmapFactory.Serializer.Get ().DatasetOp.CreateConfig ().NewInstance ()
					.SetLong ("size", (long) Size);
		else
			config =
				HeightmapFactory.Serializer.Get ().DatasetOp.CreateConfig ().NewInstance ()
					.SetLong ("width", (long) Width)
					.SetLong ("height", (long) Height)
					.SetChild ("coverage", ErrorFactory.Coverage.ToValue (Management.Layout));

		config.SetPath ("path", file.Path)
			  .SetChild ("mode", ModeCatalog.Modes.ToValue (mode))
			  .SetChild ("format", HeightmapFormat.Registry.ToValue (format))
			  .SetConfigured ("georef", ZoomLevelExtensions.GetFullResolutionView (this))
			  .SetChild ("metadata", DatasetInfo.Serializer.ToValue (metadata));

		// Range is written only when the format carries a value range, matching the Range
		// property.
		if ((Flags & BufferOptions.HasRange) != 0)
			config.SetChild ("range", VerticalRange.Descriptor.ToValue (Range));

		return config.Resolve (this);
	}

	public override bool
		IsOpen
		=>	FileStore.IsModified;

	public DatasetId
		Document
			=> new DatasetId (Management.Extent, Revision);

	public override Raster
		Georeference
		=>	georeference;

	public INameLookup
		Registry
			=>	metadata;

	public override BufferOptions
		Flags
		=>	format.Options;

	public override RasterGridPosition
		Layer
	{
		get
		{
			// Area layout uses the full width and height; otherwise the shaped position gets one
			// less in each dimension.
			if (Management.Layout == Visibility.Area)
				return RasterGridPosition.CreateRegion (Width, Height, Visibility.Area);

			return RasterGridPosition.CreateShaped (Topology, Width - 1, Height - 1, Visibility.Full);
		}
	}

	public FilePath
		Path
			=>	file.Path;

	public ISurface
		Surface
			=>	format;

	public int
		FormatVersion
			=>	21;

	/// <summary>
	/// Without the HasRange option the stored management range is ignored and Range is empty;
	/// LoadPage and EncodePage pass this value to the format.
	/// </summary>
	public override VerticalRange
		Range
			=>	(Flags & BufferOptions.HasRange) == 0
					?	VerticalRange.Empty
					:	Management.Range;

	public override void
		BeginAccess ()
			=>	Blocks.EnterLock ();

	public void
		DetachPage
			(int	slot,
			 bool	none)
	{
	}

	/// <summary>
	/// Fills a cache slot with the tile for key. Mode 2 reuses the entry already in the slot, while
	/// other modes look the key up in BlockMap first. Mode 0, or an entry with no stored location,
	/// leaves the slot without a buffer. Compressed bytes are read under the FileStore lock, then
	/// each layer is decompressed outside that lock into its own 65536-byte plane (256 x 256
	/// samples) and rendered into the slot's region.
	/// </summary>
	public void
		LoadPage
			(int	slot,
			 int	page,
			 long	key,
			 int	mode)
	{
		int layers = format.Size;

		FileStore.EnterLock ();

		HeightmapRegion	region;
		ByteBuffer		packed;
		bool			pooled;
		ByteBuffer		unpacked;

		try
		{
			BlockEntry entry;

			if (mode == 2)
				entry = Blocks.entries [slot];
			else
			{
				entry = BlockMap.Find (key, BlockEntry.Invalid);
				Blocks.entries [slot] = entry;
			}

			if (mode == 0 || !entry.IsLoaded)
			{
				Blocks.ReleaseBuffer (slot);
				return;
			}

			if ((region = Blocks.buffers [slot]) == null)
				Blocks.buffers [slot] = region = HeightmapRegion.Create (256, 256, Flags, false);

			// Tiles up to pooledBufferSize borrow a pooled buffer; a longer tile gets its own
			// buffer, which is disposed after decoding.
			if (entry.Length <= pooledBufferSize)
			{
				packed = bufferPool.TakeLocked ();
				pooled = true;
			}
			else
			{
				packed = ByteBuffer.Allocate (entry.Length);
				pooled = false;
			}

			packed.SetWindow (0, entry.Length);
			FileStore.ReadAt (entry.Location, 0L, packed, 0, entry.Length);

			unpacked = bufferPool.TakeLocked ();
			unpacked.SetWindow (0, layers * 65536);
		}
		finally
		{
			FileStore.ExitLock ();
		}

		// Layer i occupies bytes i * 65536 to i * 65536 + 65535 of unpacked; after decompressing
		// each layer, the predictive filter undoes the one EncodePage applied.
		for (int i = 0; i < layers; i++)
		{
			unpacked.Position = i * 65536;

			// When fewer layers are stored than the format has, the rest of the buffer is zeroed
			// and decoding stops.
			if (!packed.HasRemaining)
			{
				unpacked.ZeroRange (-1, -1);
				break;
			}

			RangeCoder.Decompress (packed, unpacked);
			PredictiveFilter.FilterForward (unpacked, i * 65536, 256, 256);
		}

		if (pooled)
			bufferPool.ReturnLocked (packed);
		else
			packed.Dispose ();

		unpacked.Flip ();

		format.Render (unpacked, region, Range);

		if (!format.IsLocked)
			region.PackAlpha ();

		bufferPool.ReturnLocked (unpacked);
	}

	/// <summary>
	/// A slot can be released when forced, or when its region still has the standard 256 x 256
	/// shape and the layers the current Flags ask for; an empty slot answers false.
	/// </summary>
	public bool
		CanReleasePage
			(int	slot,
			 bool	force)
	{
		if (force)
			return true;

		HeightmapRegion region;

		if ((region = Blocks.buffers [slot]) == null)
			return false;

		return region.Width == 256 && region.Height == 256 && region.Layers == Flags;
	}

	/// <summary>
	/// Writes back a cache slot's entry. An entry whose refCount has dropped to zero is released:
	/// its storage is freed and it leaves BlockMap. A loaded entry with no region and keep false
	/// loses its stored bytes. Otherwise, a region whose Packed is negative (set by SetBlock) is
	/// re-encoded and written, reusing the old location when the encoded length is unchanged.
	/// </summary>
	public void
		StorePage
			(int	slot,
			 int	page,
			 long	key,
			 bool	keep)
	{
		BlockEntry entry = Blocks.entries [slot];

		if (entry.IsEmpty)
		{
			TinmanException.Report ("Heightmap_Dataset.CacheWritePage", null);
			return;
		}

		HeightmapRegion region		= Blocks.buffers [slot];
		bool			released	= entry.refCount == 0;
		// relocate frees the stored bytes, either for a released entry or for a loaded one whose
		// region is gone and not kept. Example: refCount 0 with Location 4096 makes released and
		// relocate both true.
		bool			relocate	= entry.IsLoaded && (!keep && region == null) | released;

		ByteBuffer		encoded;
		bool			pooled;

		if (region != null && entry.Packed < 0 && !relocate && !released)
		{
			region.QuantizeCoverage ();
			// Packed takes SaveLimit, which is non-negative, so the page is not re-encoded until
			// the next SetBlock.
			entry = entry.WithPacked (SaveLimit);

			int layers = format.Size;

			encoded = bufferPool.TakeLocked ();
			pooled = true;

			int size = EncodePage (layers, region, encoded);

			// A negative result means the pooled buffer was too small, and -1 - size is the needed
			// length. For example, -150001 gives a 150000-byte buffer, into which encoding is
			// repeated.
			if (size < 0)
			{
				bufferPool.ReturnLocked (encoded);
				encoded = ByteBuffer.Allocate (-1 - size);
				pooled = false;
				EncodePage (layers, region, encoded);
			}

			encoded.Flip ();
		}
		else
		{
			encoded = null;
			pooled = false;
		}

		FileStore.EnterExclusive ();
		try
		{
			if (relocate)
			{
				FileStore.Free (entry.Location);
				entry = entry.WithLocation (-1L, 0);
			}

			if (released)
			{
				BlockMap.Remove (entry.Key);
				Blocks.entries [slot] = BlockEntry.Invalid;
				return;
			}

			if (encoded == null)
			{
				BlockMap.Add (entry);
				Blocks.entries [slot] = entry;
				return;
			}

			// New storage is allocated only when the page has none or its length changed; an equal
			// length is overwritten in place.
			if (!entry.IsLoaded || entry.Length != encoded.Remaining)
			{
				FileStore.Free (entry.Location);
				entry = entry.WithLocation (FileStore.Allocate ((long) encoded.Remaining), encoded.Remaining);
			}

			BlockMap.Add (entry);
			Blocks.entries [slot] = entry;

			FileStore.BeginLock ();
			FileStore.WriteAt (entry.Location, 0L, encoded, -1, -1);

			if (pooled)
			{
				bufferPool.ReturnLocked (encoded);
				return;
			}

			encoded.Dispose ();
		}
		finally
		{
			FileStore.ExitLock ();
		}
	}

	public override void
		EndAccess ()
			=>	Blocks.ExitLock ();

	/// <summary>
	/// Does nothing without unsaved changes. Revision first rises to SaveLimit and the cache source
	/// is invalidated; the header and side records are then written under the exclusive FileStore
	/// lock.
	/// </summary>
	public override void
		Save ()
	{
		if (!IsOpen)
			return;

		Blocks.EnterLock ();
		try
		{
			Revision = MathUtil.Max (Revision, SaveLimit);
			Blocks.InvalidateSource (CacheId);
		}
		finally
		{
			Blocks.ExitLock ();
		}

		FileStore.EnterExclusive ();
		try
		{
			BinaryStream header = file.AsFile ().OpenStream (65536, true);
			try
			{
				// Offset 20 is the revision slot of the header laid out by Create.
				header.Position = 20L;
				header.WriteInt32 (Revision);
				header.Commit ();
			}
			finally
			{
				header.Dispose ();
			}

			// Each side record goes with its header slot (management 24, georeference 48, metadata
			// 56) and a change marker, which is -1 when dirty; the returned offset and count
			// replace the stored ones.
			Pair<long, int> result =
				ModeCatalog.ResolveLodKey
					(FileStore,
					 managementOffset,
					 24L, Management,
					 managementDirty ? -1 : 0);

			managementOffset = result.First;
			managementDirty = false;

			result =
				ModeCatalog.ResolveLodKey
					(FileStore,
					 georeferenceOffset,
					 48L, georeference,
					 georeferenceDirty ? -1 : 0);

			georeferenceOffset = result.First;
			georeferenceDirty = false;

			result =
				ModeCatalog.ResolveLodKey
					(FileStore,
					 metadataOffset,
					 56L, metadata,
					 metadataChangeCount);

			metadataOffset = result.First;
			metadataChangeCount = result.Second;

			FileStore.FlushAll ();
		}
		finally
		{
			FileStore.ExitLock ();
		}
	}

	public override void
		NotifyChanged ()
			=>	Blocks.ReleaseWaiters ();

	/// <summary>
	/// Merges the surface's parts into the current format; a part is merged only when its options
	/// share no bit with those merged so far. If normalizing gives back the same format object,
	/// nothing changes. Otherwise the new format block replaces the old one and header slot 40 is
	/// rewritten at once rather than at Save.
	/// </summary>
	public void
		Attach
			(ISurface	surface)
	{
		FileStore.EnterExclusive ();
		try
		{
			ISurface merged = format;
			IIndexedList<ISurface> parts = new ArrayList<ISurface> (12);

			surface.Visit (parts);

			for (int i = 0; i < parts.Length; i++)
			{
				ISurface part = parts.GetAt (i);

				if ((part.Options & merged.Options) == 0)
					merged = HeightmapFormatExtensions.Merge (merged, part);
			}

			merged = HeightmapFormat.Normalized (merged);

			if ((object) merged == (object) format)
				return;

			MapEntityExtensions.EnsureCanUpdate (this, "Heightmap_Dataset.UpdateFormat");

			formatOffset =
				FileStore.WriteBlock
					(ShapeFormat.ToBuffer (merged),
					 formatOffset);

			BinaryStream header = file.AsFile ().OpenStream (8, true);
			try
			{
				header.Position = 40L;
				header.WriteInt64 (formatOffset);
				header.Commit ();
			}
			finally
			{
				header.Dispose ();
			}
		}
		finally
		{
			FileStore.ExitLock ();
		}
	}

	/// <summary>
	/// The georeference is stored transformed to Layer and only marked dirty; Save writes it.
	/// </summary>
	public override void
		Attach
			(Raster	raster)
	{
		Raster transformed = Raster.TransformFor (raster, Layer);

		if (EqualityHelper<INamedItem>.AreEqual (transformed, georeference))
			return;

		MapEntityExtensions.EnsureCanUpdate (this, "Heightmap_Dataset.UpdateGeoref");

		georeference = transformed;
		georeferenceDirty = true;
	}

	public void
		Register
			(INameLookup	lookup)
	{
		if (EqualityHelper<INameLookup>.AreEqual (metadata, lookup))
			return;

		MapEntityExtensions.EnsureCanUpdate (this, "Heightmap_Dataset.UpdateInfo");

		// Merging and then setting the count one below the merged metadata's count makes the next
		// Save see a change and rewrite the metadata block.
		metadata = DatasetInfo.From (metadata).Merge (lookup);

		metadataChangeCount =
			metadata.ChangeCount - 1;
	}

	public override void
		SetLayer
			(VerticalRange	range)
	{
		// An unchanged range is a no-op; otherwise the management record is marked dirty for Save.
		if (Management.Range.Equals (range))
			return;

		MapEntityExtensions.EnsureCanUpdate (this, "Heightmap_Dataset.UpdateRange");

		Management.Range	= range;
		managementDirty		= true;
	}

	public void
		Subscribe
			(DatasetFileCache	cache)
	{
		// Only non-writable files are attached to the shared file cache, keyed by the extent
		// identifier and revision.
		if (file.CanWrite)
			return;

		file.Attach (Document, cache);
	}

	public int
		Compare
			(long			key,
			 BlockEntry		value)
			=>	ArrayUtil.Compare (key, value.Key);

	/// <summary>
	/// Each entry takes 21 bytes: key and location as 8 bytes each, length as 4 and flags as 1.
	/// Spare high bits of all four carry Packed. Key bits 54-63 give its top 10 bits and location
	/// bits 50-63 the next 14. Length bits 28-31 and flag bits 4-7 give the last 4 each, and the
	/// low flag nibble becomes refCount.
	/// </summary>
	public BlockEntry
		Read
			(BinaryStream	stream)
	{
		long	key			= stream.ReadInt64 ();
		long	location	= stream.ReadInt64 ();
		int		length		= stream.ReadInt32 ();
		int		flags		= stream.ReadByte ();

		// Key and location are stored minus one beneath the high bits, so -1 becomes 0 in the low
		// bits. Example: stored 3 << 54 | 5 becomes 3 << 54 | 6, gives 3 for Packed, masks to 6
		// and returns key 5.
		key++;
		int packed = (int) (key >> 54 & 1023L);
		key &= 18014398509481983L;
		key--;

		location++;
		packed = (int) (packed << 14 | location >> 50 & 16383L);
		location &= 1125899906842623L;
		location--;

		packed = packed << 4 | length >> 28 & 15;
		length &= 268435455;

		packed = packed << 4 | flags >> 4 & 15;
		flags &= 15;

		return
			new BlockEntry
				(key < 0L ? -1L : key,
				 location < 0L ? -1L : location,
				 length,
				 flags,
				 packed);
	}

	public long
		GetKey
			(BlockEntry	entry)
				=>	entry.Key;

	public void
		Write
			(BinaryStream	stream,
			 BlockEntry		entry)
	{
		// Inverse of Read: the 22 bits of Packed are spread as 10 into the key, 14 into the
		// location, 4 into the length and 4 into the flag byte.
		int		packed		= entry.Packed;

		// Adding one before OR-ing and subtracting it after inverts Read's steps, so a key or
		// location of -1 round-trips.
		long	key			= (entry.Key + 1L | (packed >> 22 & 1023L) << 54) - 1L;
		long	location	= (entry.Location + 1L | (packed >> 8 & 16383L) << 50) - 1L;
		int		length		= entry.Length | (packed >> 4 & 15) << 28;
		int		flags		= entry.refCount | (packed & 15) << 4;

		stream.WriteInt64 (key);
		stream.WriteInt64 (location);
		stream.WriteInt32 (length);
		stream.WriteByte ((sbyte) flags);
	}

	public override void
		ReleaseBatch
			(int	count = 50)
				=>	Blocks.Wait (count);

	/// <summary>
	/// Waits, 50 at a time, while another read holds the same key. It then reserves the key with -1
	/// until the cache slot is known, and stores the slot for ReadBlockFinish.
	/// </summary>
	protected override void
		ReadBlockBegin
			(long	key)
	{
		while (pendingBlocks.ContainsKey (key))
			Blocks.Wait (50);

		pendingBlocks.Put (key, -1);

		int slot = Blocks.AcquirePage (CacheId, key, WriteMode2.Lookup);

		Blocks.RemoveEntry (slot);

		pendingBlocks.Put (key, slot);
	}

	/// <summary>
	/// Returns the entry's refCount, or -1 when the entry is empty or the count is zero.
	/// </summary>
	protected internal override int
		BlockCount
			(long	key)
	{
		BlockEntry entry = Blocks.entries [Blocks.AcquirePage (CacheId, key, WriteMode2.Lookup)];

		if (entry.IsEmpty)
			return -1;

		if (!entry.IsEmpty && entry.refCount != 0)
			return entry.refCount;

		return -1;
	}

	/// <summary>
	/// Adds delta to refCount, creating an unstored entry for an unknown key unless the sum is
	/// zero, in which case it returns -1 and changes nothing. Returns the new count, or -1 - count
	/// when the entry was created or had count zero. Examples: an empty entry with delta 1 returns
	/// -2; count 2 with delta -1 returns 1.
	/// </summary>
	protected override int
		BlockCount
			(long	key,
			 int	delta)
	{
		int			slot	= Blocks.AcquirePage (CacheId, key, WriteMode2.Lookup);
		BlockEntry	entry	= Blocks.entries [slot];
		int			after	= entry.refCount + delta;

		bool created;

		if (entry.IsEmpty)
		{
			if (after == 0)
				return -1;

			entry	= new BlockEntry (key, -1L, 0, 0, 0);
			created	= true;
		}
		else
			created = entry.refCount == 0;

		Blocks.entries [slot] = entry.WithRefCount (after);
		Blocks.SetReady (slot, true);

		if (!created)
			return after;

		return -1 - after;
	}

	protected override void
		ReadBlockFinish
			(long	key)
	{
		int slot = pendingBlocks.Take (key, 0);

		// A negative slot means the key still holds ReadBlockBegin's -1 placeholder; this is
		// reported and nothing is discarded.
		if (slot < 0)
		{
			TinmanException.Report ("Heightmap_Dataset.BlockEnd", null);
			return;
		}

		Blocks.DiscardEntry (slot);
	}

	protected override HeightmapRegion
		GetBlock
			(long	key)
				=>	Blocks.buffers [Blocks.AcquirePage (CacheId, key, WriteMode2.Load)];

	/// <summary>
	/// Installs value as the tile for key, creating an unstored entry if needed, and marks it
	/// modified so StorePage re-encodes it. Raising SaveLimit to Revision + 1 makes the next Save
	/// increase the header revision.
	/// </summary>
	protected override void
		SetBlock
			(long				key,
			 HeightmapRegion	value)
	{
		int slot = Blocks.AcquirePage (CacheId, key, WriteMode2.Load);

		Blocks.buffers [slot] = value;
		Blocks.RemovePage (slot, (int) ArrayUtil.ByteSize (value));

		if (Blocks.entries [slot].IsEmpty)
			Blocks.entries [slot] = new BlockEntry (key, -1L, 0, 0, 0);

		// Packed below zero marks the page as modified, so StorePage re-encodes it.
		Blocks.entries [slot] = Blocks.entries [slot].WithPacked (-1);
		Blocks.SetReady (slot, true);

		SaveLimit = Revision + 1;
	}

	/// <summary>
	/// Tears down in dependency order. It leaves the layer registry, flushes unsaved data unless
	/// the file is fixed-size and unregisters from the cache, then disposes the cache, storage,
	/// file and buffer pool. Flush and unregister failures are logged, not thrown.
	/// </summary>
	protected override void
		ReleaseResources ()
	{
		if (Logger.Debug (Log))
			Logger.Debug (Log, TextBuilder.ConcatWithValue ("Disposing heightmap dataset: ", (object) file.Path));

		LayerRegistry registry;

		if ((registry = BaseLayer.Registry) != null)
		{
			registry.EnterLock ();
			try
			{
				registry.Remove (this);
			}
			finally
			{
				registry.ExitLock ();
			}
		}

		bool fixedSize = file.IsFixedSize;

		if (FileStore != null && FileStore.IsModified && !fixedSize)
		{
			try
			{
				IOUtils.CreateFlushTask (true)
					.Run (this, null, null, null)
					.Finish (true);
			}
			catch (TaskFailedException e)
			{
				if (Logger.CanWarn (Log))
					Logger.Warn (Log, e);
			}
		}

		if (Blocks != null)
		{
			Blocks.EnterLock ();
			try
			{
				Blocks.UnregisterSource (CacheId, fixedSize);
			}
			catch (ArchiveIoException e)
			{
				if (Logger.CanWarn (Log))
					Logger.Warn (Log, e);
			}
			finally
			{
				Blocks.ExitLock ();
			}

			Blocks.Dispose ();
			Blocks = null;
		}

		if (FileStore != null)
		{
			FileStore.Dispose ();
			FileStore = null;
		}

		if (file != null)
		{
			file.Dispose ();
			file = null;
		}

		if (bufferPool != null)
		{
			// ReleasePool receives an extra reference taken here and drops the pool from the
			// shared list once it is no longer started; the dataset's own reference is disposed
			// afterwards.
			ReleasePool ((ObjectPool<ByteBuffer>) bufferPool.TryAcquire ());

			bufferPool.Dispose ();
			bufferPool = null;
		}

		format = null;
		BlockMap = null;
		georeference = null;
		Management = null;
		metadata = null;
		pendingBlocks = null;

		base.ReleaseResources ();
	}

	internal HeightmapDataset
		([Borrowed] CachedStream	file,
		 int						width,
		 int						height,
		 SwitchState				topology,
		 ISurface					format,
		 [Borrowed] BlockCache		blocks)

			:	base (true)

	{
		// On any failure the partly built object is disposed before the exception is rethrown.
		try
		{
			this.file	= file;
			Blocks		= blocks;
			this.format	= format;

			blocks.EnterLock ();
			try
			{
				CacheId = blocks.RegisterSource (this);
			}
			finally
			{
				blocks.ExitLock ();
			}

			if (topology == SwitchState.On)
				Initialize (SwitchState.On, width, 0, 0);
			else
				Initialize (SwitchState.Off, 0, width, height);

			managementOffset	= -1L;
			georeferenceOffset	= -1L;
			metadataOffset		= -1L;

			pooledBufferSize = this.format.Size * 65536 * 11 / 10;

			bufferPool = AcquirePool (pooledBufferSize);

			pendingBlocks = new ConfigHashMap<long, int> (ArrayUtil.LongEquality, ArrayUtil.IntEquality, 12);
		}
		catch (Exception)
		{
			Dispose ();
			throw;
		}
	}

	private static ArchiveIoException
		OpenError
			(string			operation,
			 ErrorContext	context)
				=>	ArchiveIoException.ForInvalidFile (operation, context.Path, "HGT", null);

	/// <summary>
	/// Writes the format block first, because its offset goes into the header. Header layout,
	/// little-endian: signature 0, version 8, width 10, height 14, flags 18 (bit 0 square
	/// topology), revision 20, management 24, block map 32, format 40, georeference 48, metadata
	/// 56. BlockStorage is given 64, the header length.
	/// </summary>
	[Configure]
	internal static HeightmapDataset
		Create
			([Borrowed] CachedStream	file,
			 int						width,
			 int						height,
			 SwitchState				topology,
			 Visibility					layout,
			 ISurface					format,
			 [Borrowed] BlockCache		blocks)
	{
		if (Logger.Debug (Log))
			Logger.Debug (Log, TextBuilder.ConcatWithValue ("Creating heightmap dataset: ", (object) file.Path));

		ISurface normalized = HeightmapFormat.Normalized (format);

		BinaryStream header;

		HeightmapDataset dataset = new HeightmapDataset (file, width, height, topology, normalized, blocks);

		dataset.metadata = new DatasetInfo ();
		dataset.Management = new DatasetState ();
		dataset.Management.Extent = Guid128.NewGuid ();

		// A non-default layout must reach the stored management record, so it is marked dirty.
		if (layout != Visibility.Full)
		{
			dataset.Management.Layout	= layout;
			dataset.managementDirty		= true;
		}

		dataset.FileStore = BlockStorage.Create (file.AsFile (), 64L);
		dataset.BlockMap =
			BlockMap<long, BlockEntry>.Create
				(dataset.FileStore,
				 dataset,
				 dataset,
				 BlockPointer.FromAbsolute (32L));

		dataset.FileStore.EnterExclusive ();
		try
		{
			dataset.formatOffset =
				dataset.FileStore.WriteBlock
					(ShapeFormat.ToBuffer (normalized),
					 -1L);

			dataset.FileStore.FlushAll ();
		}
		finally
		{
			dataset.FileStore.ExitLock ();
		}

		header = file.AsFile ().OpenStream (65536, true);
		try
		{
			header.Order = ByteOrder.LittleEndian;

			header.WriteInt64 (FCC);
			header.WriteInt16 (1);

			header.WriteInt32 (width);
			header.WriteInt32 (height);

			int flags = 0;

			if (topology == SwitchState.On)
				flags |= 1;

			header.WriteInt16 ((short) flags);

			header.WriteInt32 (0);
			header.WriteInt64 (dataset.managementOffset);
			header.WriteInt64 (-1L);
			header.WriteInt64 (dataset.formatOffset);
			header.WriteInt64 (dataset.georeferenceOffset);
			header.WriteInt64 (dataset.metadataOffset);

			header.Commit ();
		}
		finally
		{
			header.Dispose ();
		}

		return dataset;
	}

	/// <summary>
	/// Validates the 64-byte header, then reads the format and management blocks, both of which are
	/// required. A georeference or metadata block that fails to deserialize is logged and dropped
	/// with offset -1, and missing metadata becomes an empty DatasetInfo. The block map is loaded
	/// from the pointer at offset 32, which the header read skips.
	/// </summary>
	[Configure]
	internal static HeightmapDataset
		Open
			([Borrowed] CachedStream	file,
			 BlockCache					blocks)
	{
		if (Logger.Debug (Log))
			Logger.Debug (Log, TextBuilder.ConcatWithValue ("Opening heightmap dataset: ", (object) file.Path));

		BinaryStream header = ((BufferedByteStream) file).OpenStream (64, false);

		int				width,
						height;
		SwitchState		topology;
		int				revision;
		long			managementAt,
						formatAt,
						georeferenceAt,
						metadataAt;
		BlockStorage	storage;

		try
		{
			header.Order = ByteOrder.LittleEndian;

			if (header.ReadInt64 () != FCC)
				throw OpenError ("Heightmap_Dataset.Open", header);

			if (header.ReadInt16 () != 1)
				throw OpenError ("Heightmap_Dataset.Open", header);

			// Width and height must lie between 0 and 1073741825.
			if ((width = header.ReadInt32 ()) < 0 || width > 1073741825)
				throw OpenError ("Heightmap_Dataset.Open", header);

			if ((height = header.ReadInt32 ()) < 0 || height > 1073741825)
				throw OpenError ("Heightmap_Dataset.Open", header);

			topology = (header.ReadUInt16 () & 1) == 0 ? SwitchState.Off : SwitchState.On;

			revision = header.ReadInt32 ();

			if ((managementAt = header.ReadInt64 ()) <= 0L)
				managementAt = -1L;

			header.Skip (8L);

			formatAt		= header.ReadInt64 ();
			georeferenceAt	= header.ReadInt64 ();

			if ((metadataAt = header.ReadInt64 ()) <= 0L)
				metadataAt = -1L;

			if (managementAt == -1L)
				throw OpenError ("Heightmap_Dataset.Open", header);

			storage = BlockStorage.Open (file.AsFile (), 64L);
		}
		finally
		{
			header.Dispose ();
		}

		storage.EnterLock ();
		try
		{
			ISurface format =
				HeightmapFormat.Normalized
					((ISurface) ShapeFormat.FromBuffer (storage.ReadBlock (formatAt, null)));

			// blocks.TryAcquire gives the dataset its own reference to the cache, which
			// ReleaseResources disposes.
			HeightmapDataset dataset =
				new HeightmapDataset
					((CachedStream) file.AsFile (),
					 width,
					 height,
					 topology,
					 format,
					 (BlockCache) blocks.TryAcquire ());

			dataset.FileStore		= storage;
			dataset.formatOffset	= formatAt;
			// Revision and SaveLimit both start from the header, so saving without SetBlock keeps
			// the revision.
			dataset.Revision		= revision;
			dataset.SaveLimit		= revision;
			dataset.managementOffset = managementAt;

			dataset.Management =
				(DatasetState) ShapeFormat.FromBuffer (storage.ReadBlock (managementAt, null));

			if (dataset.Management == null)
				throw ArchiveIoException.ForInvalidFile ("Heightmap_Dataset.Open", file.Path, "HGT", null);

			if ((dataset.georeferenceOffset = georeferenceAt) != -1L)
			{
				try
				{
					dataset.georeference =
						(Raster) ShapeFormat.FromBuffer (storage.ReadBlock (georeferenceAt, null));
				}
				catch (ArchiveIoException e)
				{
					if (Logger.Info (Log))
						Logger.Info
							(Log, TextBuilder.CreateParser ("Cannot deserialize geo-reference:\r\n#")
									.Arg (e.Message, null));

					dataset.georeference		= null;
					dataset.georeferenceOffset	= -1L;
				}
			}

			dataset.georeferenceDirty = false;

			if ((dataset.metadataOffset = metadataAt) != -1L)
			{
				try
				{
					dataset.metadata =
						(DatasetInfo) ShapeFormat.FromBuffer (storage.ReadBlock (metadataAt, null));
				}
				catch (ArchiveIoException e)
				{
					if (Logger.Info (Log))
						Logger.Info
							(Log, TextBuilder.CreateParser ("Cannot deserialize metadata:\r\n#")
									.Arg (e.Message, null));

					dataset.metadata		= null;
					dataset.metadataOffset	= -1L;
				}
			}

			if (dataset.metadata == null)
				dataset.metadata = new DatasetInfo ();

			// The count starts equal to the loaded one, so Save sees no metadata change until
			// Register.
			dataset.metadataChangeCount = dataset.metadata.ChangeCount;

			dataset.BlockMap =
				BlockMap<long, BlockEntry>.Load
					(dataset.FileStore,
					 dataset,
					 dataset,
					 BlockPointer.FromAbsolute (32L));

			return dataset;
		}
		finally
		{
			storage.ExitLock ();
		}
	}

	/// <summary>
	/// Returns a new reference to the shared pool for this buffer size, creating and listing the
	/// pool on first request.
	/// </summary>
	[Configure]
	private static ObjectPool<ByteBuffer>
		AcquirePool
			(int	size)
	{
		ThreadLock.Enter ();
		try
		{
			if (pools == null)
				pools = new ArrayList<ByteBufferPool> (12);

			ByteBufferPool pool;

			for (int i = 0; i < pools.Length; i++)
			{
				ByteBufferPool existing;

				if ((existing = pools.GetAt (i)).PoolSize == size)
					return (ObjectPool<ByteBuffer>) existing.TryAcquire ();
			}

			pool =
				ByteBuffer.CreatePool
					(TextBuilder.CreateParser ("Heightmap_Dataset/ByteBuffer(#)").Arg ((long) size, NumberStyle.Default),
					 size, size * 24);

			pools.Add (pool);

			return (ObjectPool<ByteBuffer>) pool.TryAcquire ();
		}
		finally
		{
			ThreadLock.Exit ();
		}
	}

	/// <summary>
	/// Disposes the reference. A listed pool is removed from the list once it is no longer started;
	/// an unlisted one is just disposed.
	/// </summary>
	private static void
		ReleasePool
			([Borrowed] ObjectPool<ByteBuffer>	pool)
	{
		ThreadLock.Enter ();
		try
		{
			if (pools != null)
			{
				for (int i = 0; i < pools.Length; i++)
				{
					if ((object) pools.GetAt (i) == (object) pool)
					{
						pool.Dispose ();

						if (!StateExtensions.IsStarted (pool))
							pools.RemoveAt (i);

						return;
					}
				}
			}

			pool.Dispose ();
		}
		finally
		{
			ThreadLock.Exit ();
		}
	}

	/// <summary>
	/// Disposes every shared pool and drops the list.
	/// </summary>
	internal static void
		ClearPool ()
	{
		if (pools != null)
		{
			DisposableHelper<ByteBufferPool>.DisposeList (pools);
			pools = null;
		}
	}

	/// <summary>
	/// Renders region into 65536-byte planes, applies the predictive filter in place and compresses
	/// each plane into target. Returns the total compressed length, or -1 - total if any plane did
	/// not fit, where an overflowing plane adds the length it reported; StorePage retries with a
	/// buffer of that size.
	/// </summary>
	private int
		EncodePage
			(int				layers,
			 HeightmapRegion	region,
			 ByteBuffer			target)
	{
		ByteBuffer raw = bufferPool.TakeLocked ();

		format.RenderReversed (region, raw, Range);

		int		total		= 0;
		bool	overflow	= false;

		for (int i = 0; i < layers; i++)
		{
			raw.SetWindow (i * 65536, 65536);

			PredictiveFilter.FilterInverse (raw, raw.Position, 256, 256);

			int size = RangeCoder.Compress (raw, target);

			if (size < 0)
			{
				overflow = true;
				size = -1 - size;
			}

			total += size;
		}

		bufferPool.ReturnLocked (raw);

		if (!overflow)
			return total;

		return -1 - total;
	}

	public static readonly LogChannel Log =
		LogFactory.Create ("Solvedex.Terrain.Heightmaps.Heightmap_Dataset");
}
