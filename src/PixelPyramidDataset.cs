internal sealed partial class PixelPyramidDataset : PyramidLayerBase, IEntrySerializer<long, TileIndexEntry>, IKeyComparer<TileIndexEntry>
{
    /// <summary>
    /// Backing file. Its Path is the dataset Path, and ReleaseResources disposes it after Store.
    /// </summary>
    [Borrowed]
    private CachedStream file;
    /// <summary>
    /// Block offsets of the serialized geo-reference and metadata, or -1 when none is stored. Each
    /// Save call passes the current value to ModeCatalog.ResolveLodKey and keeps the First of its
    /// result.
    /// </summary>
    long geoReferenceAddress;
    long metadataAddress;
    [Borrowed]
    internal BlockStorage Store;
    /// <summary>
    /// Tile index keyed by PatchKey.Pack(), with this class as its serializer and key comparer.
    /// Open loads it from the pointer at header offset 34.
    /// </summary>
    internal BlockMap<long, TileIndexEntry> index;

    public override ConfigValue ToConfig()
    {
        // ReadWrite is reported only while Store has unsaved changes.
        Severity mode = this.IsSparse ? Severity.ReadWrite : Severity.ReadOnly;
        return PyramidNodeSchema.Instance.GetInstance().DatasetSchema.MakeValue().NewInstance()
            .SetPath("path", this.Path)
            .SetChild("mode", ModeCatalog.Modes.ToValue(mode))
            .SetLong("size", this.Extent)
            .SetBool("cube", this.Layout.Shape == SwitchState.Cube)
            .SetLong("tile", this.TileSize)
            .SetLong("pad", this.Padding)
            .SetConfigured("georef", (IFactory)ZoomLevelExtensions.GetFullResolutionView(this))
            .SetConfigured("metadata", (IFactory)this.Metadata)
            .SetChild("flags", PyramidOptions.Flags.ToValue(this.PixelFormat))
            .Resolve(this);
    }

    /// <summary>
    /// Overrides the base value of true, so the base Flush does nothing until Store reports
    /// modifications.
    /// </summary>
    public override bool IsSparse
    {
        get
        {
            return this.Store.IsModified;
        }
    }

    public override FilePath Path
    {
        get
        {
            return this.file.Path;
        }
    }

    /// <summary>
    /// 28 equals the bytes WriteEntry writes per index entry: 8 + 8 + 4 + 4 + 4.
    /// </summary>
    public int HeaderSize
    {
        get
        {
            return 28;
        }
    }

    public override void Lock()
    {
        this.Store.EnterLock();
    }

    /// <summary>
    /// Replaces the base hook, which only calls Lock, with Store.EnterExclusive; Unlock releases
    /// either kind through ExitLock.
    /// </summary>
    public override void EnterWrite()
    {
        this.Store.EnterExclusive();
    }

    public override void Unlock()
    {
        this.Store.ExitLock();
    }

    /// <summary>
    /// A writable file is not attached to the cache. A read-only one is attached under Address,
    /// which combines the id and the current revision.
    /// </summary>
    public override void Subscribe(DatasetFileCache cache)
    {
        if (this.file.CanWrite)
        {
            return;
        }

        this.file.Attach(this.Address, cache);
    }

    public int CompareKey(long key, TileIndexEntry entry)
    {
        return ArrayUtil.LongComparison(key, entry.Key);
    }

    /// <summary>
    /// Reads the 28-byte layout that WriteEntry produces, in the same field order, so the two must
    /// be changed together.
    /// </summary>
    public TileIndexEntry __neff8cf1c8c7be4f5905ec17b(BinaryStream stream)
    {
        long key = stream.ReadInt64();
        long fileOffset = stream.ReadInt64();
        int width = stream.ReadInt32();
        int height = stream.ReadInt32();
        int flags = stream.ReadInt32();
        return new TileIndexEntry(key, fileOffset, width, height, flags);
    }

    /// <summary>
    /// Supplies the map key of an entry, the same packed value CompareKey compares against.
    /// </summary>
    public long __n5989eab3da2adea1147e80bd(TileIndexEntry entry)
    {
        return entry.Key;
    }

    public void WriteEntry(BinaryStream stream, TileIndexEntry entry)
    {
        stream.WriteInt64(entry.Key);
        stream.WriteInt64(entry.FileOffset);
        stream.WriteInt32(entry.Width);
        stream.WriteInt32(entry.Height);
        stream.WriteInt32(entry.Flags);
    }

    protected override void ReleaseTile(PatchKey key)
    {
        long tileKey = key.Pack();
        // A missing key yields Empty with offset -1, so no block is handed to FreeBlock.
        TileIndexEntry entry = this.index.Find(tileKey, TileIndexEntry.Empty);

        this.index.Remove(tileKey);

        if (entry.FileOffset >= 0L)
        {
            this.Store.FreeBlock(entry.FileOffset);
        }
    }

    protected override void FlushTiles()
    {
        this.Store.FlushAll();
    }

    /// <summary>
    /// TileInfo is rebuilt from the entry with Refs from Flags, State from Kind and Slot from
    /// Height, mirroring how StoreTile packs it. A missing key yields the Empty entry.
    /// </summary>
    protected override TileInfo LookupTile(PatchKey key)
    {
        TileIndexEntry entry = this.index.Find(key.Pack(), TileIndexEntry.Empty);
        return new TileInfo(entry.Flags, entry.Kind, entry.Height);
    }

    protected override ByteBuffer LookupTile(PatchKey key, out TileInfo info)
    {
        TileIndexEntry entry = this.index.Find(key.Pack(), TileIndexEntry.Empty);
        // The stored offset is passed as is, including -1 for entries that have no data block.
        ByteBuffer data = this.Store.ReadBlock(entry.FileOffset, null);
        info = new TileInfo(entry.Flags, entry.Kind, entry.Height);
        return data;
    }

    protected override void SaveGeoReference(Raster geoReference)
    {
        // 42 is the header position from which Open reads the geo-reference offset.
        this.geoReferenceAddress = ModeCatalog.ResolveLodKey(this.Store, this.geoReferenceAddress, 42L, (ISerializable)geoReference, -1).First;
    }

    protected override void SaveMetadata(DatasetInfo metadata)
    {
        // 50 is the header position from which Open reads the metadata offset.
        this.metadataAddress = ModeCatalog.ResolveLodKey(this.Store, this.metadataAddress, 50L, (ISerializable)metadata, -1).First;
    }

    protected override void StoreTile(PatchKey key, TileInfo info, ByteBuffer data = null)
    {
        long tileKey = key.Pack();
        TileIndexEntry entry = this.index.Find(tileKey, TileIndexEntry.Empty);

        // A tile whose state is not Something keeps only its index entry. Any data block is freed
        // and the offset becomes -1, with Slot stored in the Height field and Refs in Flags.
        if (info.State != Result.Something)
        {
            if (entry.FileOffset >= 0L)
            {
                this.Store.FreeBlock(entry.FileOffset);
            }

            entry = new TileIndexEntry(tileKey, -1L, 0, info.Slot, info.Refs);
        }
        else if (data != null)
        {
            int length = data.Remaining;
            // The existing offset, -1 for a new tile, is passed to WriteBlock and the returned
            // offset is recorded. The entry's Width field holds the byte length.
            long fileOffset = this.Store.WriteBlock(data.AsByteBuffer(), entry.FileOffset);
            entry = new TileIndexEntry(tileKey, fileOffset, length, info.Slot, info.Refs);
        }

        // Add runs on every path, storing the rebuilt entry under the packed key.
        this.index.Add(entry);
    }

    protected override void WriteHeader(int revision)
    {
        #region Write

        BinaryStream stream = ((BufferedByteStream)this.file.AcquireFile()).GetBufferedStream(65536, true);
        try
        {
            // stream.Position is set to 14 before the revision is written. It must stay in step with
            // where Open reads the revision.
            stream.Position = 14L;
            stream.WriteInt32(revision);
            stream.Finish();
        }
        finally
        {
            stream.Dispose();
        }

        #endregion
    }

    protected override void ReleaseResources()
    {
        if (Logger.LogWarning(PixelPyramidDataset.Log))
        {
            Logger.LogWarning(PixelPyramidDataset.Log, TextBuilder.ConcatWithValue("Disposing pyramid dataset: ", this.file.Path));
        }

        // The dataset is removed from the shared loader under its Enter/Exit lock before the store
        // is flushed and closed.
        PyramidDatasetLoader loader = PixelPyramidBase.DatasetCache;
        if (loader != null)
        {
            loader.Enter();
            #region Abort

            try
            {
                loader.Remove(this);
            }
            finally
            {
                loader.Exit();
            }

            #endregion
        }

        // Unsaved changes are flushed synchronously unless the file is fixed-size. Flush failures
        // of type TaskFailedException are logged rather than thrown, so disposal still completes.
        bool fixedSize = this.file.IsFixedSize;
        if (this.Store != null && this.Store.IsModified && !fixedSize)
        {
            try
            {
                IOUtils.CreateFlushTask(true).Schedule(this, null, null, null).Wait(true);
            }
            catch (TaskFailedException exception)
            {
                if (Logger.moz(PixelPyramidDataset.Log))
                {
                    Logger.ReportError(PixelPyramidDataset.Log, (TinmanException)exception);
                }
            }
        }

        // Store is disposed before file. The fields and index are set to null before the base
        // release runs, and the base release also removes the dataset from the loader.
        if (this.Store != null)
        {
            this.Store.Dispose();
            this.Store = null;
        }
        if (this.file != null)
        {
            this.file.Dispose();
            this.file = null;
        }

        this.index = null;

        base.ReleaseResources();
    }

    /// <summary>
    /// Both saved addresses start at -1; Open overwrites them from the header.
    /// </summary>
    private PixelPyramidDataset([Borrowed] CachedStream file, SwitchState layout, int size, int tileSize, int padding, Guid128 id, Fit flags, RenderFlags2 options)
        : base(layout, size, tileSize, padding, id, flags, options)
    {
        this.file = file;
        this.geoReferenceAddress = -1L;
        this.metadataAddress = -1L;
    }

    /// <summary>
    /// Builds the invalid-file error rather than throwing it. Callers throw it and pass the header
    /// stream as its context.
    /// </summary>
    static ArchiveIoException CreateError(string context, ErrorContext errorContext)
    {
        #region Throw

        return ArchiveIoException.ForInvalidFile(context, errorContext.ajng, "PYR", null);

        #endregion
    }

    /// <summary>
    /// Parses the 64-byte little-endian header and opens the block store after it. It then builds
    /// the dataset and loads its geo-reference, metadata and tile index while holding the store
    /// lock. The caller keeps its file; the dataset and the store each take their own AcquireFile
    /// reference.
    /// </summary>
    [Configure]
    internal static PixelPyramidDataset Open([Borrowed] CachedStream file)
    {
        if (Logger.LogWarning(PixelPyramidDataset.Log))
        {
            Logger.LogWarning(PixelPyramidDataset.Log, TextBuilder.ConcatWithValue("Opening pyramid dataset: ", file.Path));
        }

        int size;
        int tileSize;
        int padding;

        SwitchState layout;
        Fit flags;
        RenderFlags2 options;
        int revision;
        sbyte[] id;
        long geoReferenceOffset;
        long metadataOffset;
        BlockStorage storage;

        #region Validate

        BinaryStream stream = file.GetBufferedStream(64, false);
        try
        {
            stream.Endianness = ByteOrder.LSB;
            // The eight-byte signature and the 16-bit value after it must match exactly, otherwise
            // the file is rejected.
            if (stream.ReadInt64() != 727905342106194057L)
            {
                throw PixelPyramidDataset.CreateError("PixelPyramid_Dataset.Open", stream);
            }
            if (stream.ReadInt16() != 1)
            {
                throw PixelPyramidDataset.CreateError("PixelPyramid_Dataset.Open", stream);
            }

            // Size and tile size are stored as base-two exponents of at most 30, so 1 << exponent
            // stays positive; for example, exponent 10 gives 1024. A tile larger than the dataset
            // is rejected.
            if ((size = stream.ReadUInt8()) > 30)
            {
                throw PixelPyramidDataset.CreateError("PixelPyramid_Dataset.Open", stream);
            }

            size = 1 << size;
            if ((tileSize = stream.ReadUInt8()) > 30)
            {
                throw PixelPyramidDataset.CreateError("PixelPyramid_Dataset.Open", stream);
            }

            tileSize = 1 << tileSize;
            if (tileSize > size)
            {
                throw PixelPyramidDataset.CreateError("PixelPyramid_Dataset.Open", stream);
            }

            // Bit 0 selects the cube layout, and bits 1 and 2 add EagerValidate and KeepData. Bits
            // 3 to 5 remove channels from the default options, and bit 4 also replaces Color with
            // Depth.
            int headerFlags = stream.ReadUInt16();
            layout = (((headerFlags & 1) == 0) ? SwitchState.TwoDimensional : SwitchState.Cube);

            flags = Fit.Nothing;
            if ((headerFlags & 2) != 0)
            {
                flags |= Fit.EagerValidate;
            }
            if ((headerFlags & 4) != 0)
            {
                flags |= Fit.KeepData;
            }

            options = RenderFlags2.DefaultColorDistribution;
            if ((headerFlags & 8) != 0)
            {
                options &= ~RenderFlags2.Saturations;
            }
            if ((headerFlags & 16) != 0)
            {
                options &= ~RenderFlags2.Color;
                options |= RenderFlags2.Depth;
            }
            if ((headerFlags & 32) != 0)
            {
                options &= ~RenderFlags2.AlphaAvailable;
            }

            // Header layout in bytes: revision at 14, the 16-byte id at 18, the index pointer at
            // 34 (skipped here and loaded later), the geo-reference offset at 42, the metadata
            // offset at 50, padding at 58, and four skipped bytes up to 64.
            revision = stream.ReadInt32();

            id = new sbyte[16];
            stream.ReadSByteArray(id, 0, id.Length);

            stream.Skip(8L);

            // Any negative stored offset is treated as absent and normalised to -1.
            if ((geoReferenceOffset = stream.ReadInt64()) < 0L)
            {
                geoReferenceOffset = -1L;
            }
            if ((metadataOffset = stream.ReadInt64()) < 0L)
            {
                metadataOffset = -1L;
            }

            padding = stream.ReadUInt16();

            stream.Skip(4L);

            // Blocks start at offset 64, just past the header read above.
            storage = BlockStorage.Open(file.AcquireFile(), 64L);
        }
        finally
        {
            stream.Dispose();
        }

        #endregion
        // The store lock is held until the dataset is fully built, and the finally releases it
        // even if reading throws.
        storage.EnterLock();
        #region Construct

        try
        {
            PixelPyramidDataset dataset = new PixelPyramidDataset(
                (CachedStream)file.AcquireFile(),
                layout,
                tileSize,
                size,
                padding,
                Guid128.FromSignedBytes(id, 0),
                flags,
                options
            );

            dataset.Store = storage;

            Raster geoReference = null;
            #region Geo-Reference

            // An unreadable geo-reference is logged and dropped, and its address is reset to -1.
            // The dataset still opens, and a later save passes -1 rather than the broken offset.
            if ((dataset.geoReferenceAddress = geoReferenceOffset) != -1L)
            {
                try
                {
                    geoReference = (Raster)ShapeFormat.FromBuffer(storage.ReadBlock(geoReferenceOffset, null));
                }
                catch (ArchiveIoException exception)
                {
                    if (Logger.mpd(PixelPyramidDataset.Log))
                    {
                        Logger.mpd(PixelPyramidDataset.Log, TextBuilder.CreateParser("Cannot deserialize geo-reference:\r\n#").njh(exception.Message, (TextEscaper)null));
                    }

                    geoReference = null;
                    dataset.geoReferenceAddress = -1L;
                }
            }

            #endregion

            DatasetInfo metadata = null;
            #region Metadata

            // Metadata follows the same rule as the geo-reference.
            if ((dataset.metadataAddress = metadataOffset) != -1L)
            {
                try
                {
                    metadata = (DatasetInfo)ShapeFormat.FromBuffer(storage.ReadBlock(metadataOffset, null));
                }
                catch (ArchiveIoException exception)
                {
                    if (Logger.mpd(PixelPyramidDataset.Log))
                    {
                        Logger.mpd(PixelPyramidDataset.Log, TextBuilder.CreateParser("Cannot deserialize metadata:\r\n#").njh(exception.Message, (TextEscaper)null));
                    }

                    metadata = null;
                    dataset.metadataAddress = -1L;
                }
            }

            #endregion

            // Initialize sets both revision and pendingRevision to the header value before the
            // index is loaded.
            dataset.Initialize(geoReference, metadata, revision);
            dataset.index = BlockMap<long, TileIndexEntry>.Load(
                dataset.Store,
                dataset,
                dataset,
                BlockPointer.FromAbsolute(34L)
            );

            return dataset;
        }
        finally
        {
            storage.ExitLock();
        }

        #endregion
    }

    public static readonly LogChannel Log = LogFactory.GetChannel("Tinman.Terrain.Pyramids.PixelPyramid_Dataset");
}
