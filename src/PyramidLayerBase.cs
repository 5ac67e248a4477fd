internal abstract partial class PyramidLayerBase : PixelPyramidBase, IPyramidDataset, PyramidSourceData, IDictionaryStore
{
    readonly Fit flags;
    readonly Guid128 id;
    readonly RenderFlags2 options;
    Raster geoReference;
    bool geoReferenceChanged;
    DatasetInfo metadata;
    /// <summary>
    /// Value of metadata.ChangeCount at the last save; Flush saves metadata only when it differs.
    /// </summary>
    int savedChangeCount;
    /// <summary>
    /// revision is the committed value used in Address and written by Flush, while pendingRevision
    /// is what edits stamp into tile slots. MarkModified keeps pendingRevision at least revision +
    /// 1.
    /// </summary>
    internal int revision;
    int pendingRevision;

    public abstract FilePath Path { get; }

    public abstract void Lock();

    public abstract void Unlock();

    public abstract void Subscribe(DatasetFileCache cache);

    [MemberTag]
    protected abstract void ReleaseTile(PatchKey key);

    [MemberTag]
    protected abstract void FlushTiles();

    [MemberTag]
    protected abstract TileInfo LookupTile(PatchKey key);

    [MemberTag]
    [Configure]
    protected abstract ByteBuffer LookupTile(PatchKey key, out TileInfo info);

    [MemberTag]
    protected abstract void SaveGeoReference(Raster geoReference);

    [MemberTag]
    protected abstract void SaveMetadata(DatasetInfo metadata);

    [MemberTag]
    protected abstract void StoreTile(PatchKey key, TileInfo info, ByteBuffer data = null);

    [MemberTag]
    protected abstract void WriteHeader(int revision);

    #region TinmanPyramid

    public override bool IsSparse
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Changes after each Flush that follows a modification, because revision advances then.
    /// </summary>
    public DatasetId Address
    {
        get
        {
            return new DatasetId(this.id, this.revision);
        }
    }

    public sealed override Fit PixelFormat
    {
        get
        {
            return this.flags;
        }
    }

    public override RenderFlags2 Options
    {
        get
        {
            return this.options;
        }
    }

    public sealed override Raster Georeference
    {
        get
        {
            return this.geoReference;
        }
    }

    public INameLookup Metadata
    {
        get { return this.metadata; }
    }

    [Hook]
    public virtual void EnterWrite()
    {
        this.Lock();
    }

    /// <summary>
    /// Work is skipped when IsSparse is false. Under the write lock, revision catches up to
    /// pendingRevision and goes into the header first. Then a changed geo-reference, changed
    /// metadata and finally the tile blocks are written.
    /// </summary>
    public sealed override void Flush()
    {
        if (!this.IsSparse)
        {
            return;
        }
        this.EnterWrite();

        #region Flush

        try
        {
            this.revision = MathUtil.Max(this.revision, this.pendingRevision);
            this.WriteHeader(this.revision);
            if (this.geoReferenceChanged)
            {
                this.SaveGeoReference(this.geoReference);
                this.geoReferenceChanged = false;
            }

            int changeCount = this.metadata.ChangeCount;
            if (this.savedChangeCount != changeCount)
            {
                this.SaveMetadata(this.metadata);
                this.savedChangeCount = changeCount;
            }

            this.FlushTiles();
        }
        finally
        {
            this.Unlock();
        }

        #endregion
    }

    /// <summary>
    /// Writes one tile from the buffer, or clears it when the buffer is null. A buffer for which
    /// IsUniform(0L) is true stores an index entry with no data (ReadOnly).
    /// </summary>
    public override void Draw(Orientation face, int level, int x, int y, ColorBuffer buffer, int offsetX = 0, int offsetY = 0)
    {
        // Tiles outside the pyramid are ignored silently, and the update check runs before any
        // lock is taken.
        if (!PyramidInfoExtensions.IsTileAvailable(this, face, level, x, y))
        {
            return;
        }

        MapEntityExtensions.EnsureCanUpdate(this, "PixelPyramid_Database.SetTileData");

        bool clear = buffer == null;
        ByteBuffer data;
        PatchKey key;

        if (!clear && !buffer.IsUniform(0L))
        {
            // The stored format drops channels that the dataset options lack. For example, with
            // AlphaAvailable off, a buffer whose format carries it is scanned without it, and with
            // Color off, Depth is stored instead. The buffer flags are restored afterwards.
            RenderFlags2 format = buffer.Format;

            RenderFlags2 stored = format;
            if ((this.options & RenderFlags2.Saturations) == 0)
            {
                stored = stored & ~RenderFlags2.Saturations;
            }
            if ((this.options & RenderFlags2.AlphaAvailable) == 0)
            {
                stored = stored & ~RenderFlags2.AlphaAvailable;
            }
            if ((this.options & RenderFlags2.Color) == 0)
            {
                stored = stored & ~RenderFlags2.Color;
                stored = stored | RenderFlags2.Depth;
            }

            // The bytes needed are the per-pixel size of the stored format times TileSize squared;
            // for example, 4 bytes and TileSize 256 give 262,144.
            data = ByteBuffer.Allocate(ErrorFactory.GetByteSize(stored) * this.TileSize * this.TileSize);
            buffer.SetFlags(stored);
            buffer.Scan(data, offsetX, offsetY, this.TileSize, this.TileSize);
            data.Flip();

            buffer.SetFlags(format);
        }
        else
        {
            data = null;
        }

        key = new PatchKey(face, level, x, y);

        this.EnterWrite();

        #region Set

        try
        {
            TileInfo info = this.LookupTile(key);
            PatchKey parent;

            if (clear)
            {
                if (info.State == Result.Nothing)
                {
                    return;
                }

                // A tile with no child references is removed entirely, and each ancestor loses one
                // reference. An ancestor whose only reference was this branch is removed too. The
                // walk stops at the first ancestor that still has other references or its own
                // data, or once IsPastRoot is reached.
                if (info.Refs == 0)
                {
                    this.ReleaseTile(key);
                    for (parent = key.Parent(); !parent.IsPastRoot; parent = parent.Parent())
                    {
                        TileInfo parentInfo = this.LookupTile(parent);
                        if (parentInfo.Refs > 1 || parentInfo.State == Result.Something)
                        {
                            this.StoreTile(parent, parentInfo.AddRefs(-1), null);
                            return;
                        }

                        this.ReleaseTile(parent);
                    }

                    return;
                }

                // A referenced tile that holds data keeps its entry but drops its data. It becomes
                // ReadOnly with the current pending revision, and StoreTile frees the block. A
                // referenced tile with no data is left alone.
                if (info.State != Result.Something)
                {
                    return;
                }

                this.MarkModified();
                this.StoreTile(key, info.WithState(Result.ReadOnly).WithSlot(this.pendingRevision), null);
                return;
            }

            this.MarkModified();
            // An existing tile being overwritten keeps its reference count from info.
            this.StoreTile(key, info.WithState(data == null ? Result.ReadOnly : Result.Something).WithSlot(this.pendingRevision), data);
            if (data != null)
            {
                data.Dispose();
            }

            // Parent references count present children. added is true when a new entry appeared
            // below, so the parent gains one reference. A missing parent is created ReadOnly with
            // one reference and the walk continues. For example, a new level-3 tile with no
            // level-2 parent creates that parent, adds one reference to the existing level-1 tile,
            // and stops at level 0.
            bool added = info.State == Result.Nothing;
            for (parent = key.Parent(); !parent.IsPastRoot; parent = parent.Parent())
            {
                TileInfo parentInfo = this.LookupTile(parent);
                if (parentInfo.State == Result.Nothing)
                {
                    parentInfo = new TileInfo(1, Result.ReadOnly, this.pendingRevision);
                    added = true;
                }
                else
                {
                    if (!added)
                    {
                        break;
                    }

                    parentInfo = parentInfo.AddRefs(1);
                    added = false;
                }

                this.StoreTile(parent, parentInfo, null);
            }
        }
        finally
        {
            this.Unlock();
        }

        #endregion
    }

    /// <summary>
    /// The raster is first transformed for this layout. An equal result changes nothing; otherwise
    /// the new value is saved at the next Flush.
    /// </summary>
    public sealed override void Attach(Raster raster)
    {
        Raster bound = Raster.TransformFor(raster, this.Layout);
        if (EqualityHelper<INamedItem>.AreEqual(bound, this.geoReference))
        {
            return;
        }

        MapEntityExtensions.EnsureCanUpdate(this, "PixelPyramid_Database.UpdateGeoref");
        this.geoReference = bound;
        this.geoReferenceChanged = true;
    }

    public void Register(INameLookup lookup)
    {
        if (EqualityHelper<INameLookup>.AreEqual(this.metadata, lookup))
        {
            return;
        }

        MapEntityExtensions.EnsureCanUpdate(this, "PixelPyramid_Database.UpdateInfo");

        this.metadata = DatasetInfo.From(this.metadata).Merge(lookup);
        // Setting the saved count one below the current count forces the next Flush to save; for
        // example, a count of 7 gives 6.
        this.savedChangeCount = this.metadata.ChangeCount - 1;
    }

    /// <summary>
    /// Both revisions start equal, so no edit is pending until MarkModified runs. Metadata is
    /// merged into the empty DatasetInfo made by the constructor.
    /// </summary>
    protected void Initialize(Raster geoReference, INameLookup metadata, int revision)
    {
        this.geoReference = geoReference;
        this.revision = revision;
        this.pendingRevision = revision;

        if (metadata != null)
        {
            this.metadata.Merge(metadata);
        }
    }

    /// <summary>
    /// Removes this dataset from the shared loader under its lock before dropping the geo-reference
    /// and metadata.
    /// </summary>
    protected override void ReleaseResources()
    {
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

        this.geoReference = null;
        this.metadata = null;
        base.ReleaseResources();
    }

    protected sealed override Result FillTile(Orientation face, int level, int x, int y, ColorBuffer buffer, int offsetX, int offsetY)
    {
        PatchKey key = new PatchKey(face, level, x, y);
        // Only the index lookup and block read run under the lock. Decoding happens after Unlock,
        // and the block buffer is disposed once decoded.
        this.Lock();
        Result result;
        #region Query

        ByteBuffer data;
        try
        {
            TileInfo info;
            data = this.LookupTile(key, out info);
            result = info.State;
        }
        finally
        {
            this.Unlock();
        }

        #endregion

        if (data != null)
        {
            buffer.Decode(data, offsetX, offsetY);
            data.Dispose();
        }

        return result;
    }

    protected sealed override bool HasTile(Orientation face, int level, int x, int y)
    {
        PatchKey key = new PatchKey(face, level, x, y);
        this.Lock();
        #region Is

        try
        {
            // ReadOnly tiles, which have an entry but no data, do not count.
            return this.LookupTile(key).State == Result.Something;
        }
        finally
        {
            this.Unlock();
        }

        #endregion
    }

    internal PyramidLayerBase(SwitchState layout, int size, int tileSize, int padding, Guid128 id, Fit flags, RenderFlags2 options)
        : base(layout, size, tileSize, padding)
    {
        this.options = options;
        this.id = id;
        this.flags = flags;
        this.metadata = new DatasetInfo();
    }

    void MarkModified()
    {
        // Advances the pending revision at most one past the committed one. Revision 5 with
        // pending 5 gives 6, and further edits before Flush stay at 6.
        this.pendingRevision = MathUtil.Max(this.pendingRevision, this.revision + 1);
    }

    #endregion
}
