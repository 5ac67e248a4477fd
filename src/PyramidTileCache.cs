/// <summary>
/// Keeps pyramid tiles in memory: one map holds each key's TileInfo and a second holds the bytes of
/// Ok tiles, both with one shared equality. Lookups hand out a copy of the stored bytes, stores
/// overwrite in place when the size matches, and release drops both entries. Lock and Unlock go to
/// an owned thread lock, the persistence hooks do nothing, and Path is empty.
/// </summary>
internal sealed class PyramidTileCache : PyramidLayerBase
{
    [Borrowed]
    private IDictionaryBase<PatchKey, ByteBuffer> buffers;

    private IDictionaryBase<PatchKey, TileInfo> tiles;

    [Borrowed]
    private ThreadLock threadLock;

    public override ConfigValue ToConfig()
    {
        return PyramidNodeSchema.Instance.Get().MemorySchema.CreateConfig().NewInstance()
            .SetLong("size", Size)
            .SetLong("tile", TileSize)
            .SetLong("pad", Padding)
            .SetBool("cube", Layout.Mode == SwitchState.On)
            .SetString("flags", PyramidOptions.Flags.ToText(PixelFormat))
            .SetConfigured("georef", (IFactory)ZoomLevelExtensions.GetFullResolutionView(this))
            .Resolve(this);
    }

    public override FilePath Path => FilePath.Empty;

    public override void Lock()
    {
        threadLock.Lock();
    }

    public override void Unlock()
    {
        threadLock.Unlock();
    }

    public override void Subscribe(DatasetFileCache cache)
    {
    }

    protected override void ReleaseTile(PatchKey key)
    {
        // Both maps are cleared for the key, and a removed buffer is disposed here because the map
        // owns it.
        tiles.Remove(key, default(TileInfo));
        ByteBuffer buffer = buffers.Remove(key, null);
        if (buffer != null)
        {
            buffer.Dispose();
        }
    }

    protected override void FlushTiles()
    {
    }

    protected override TileInfo LookupTile(PatchKey key)
    {
        return tiles.GetValueOrDefault(key, TileInfo.Empty);
    }

    protected override ByteBuffer LookupTile(PatchKey key, out TileInfo info)
    {
        // A missing key yields TileInfo.Empty; bytes are returned only for Ok tiles that have a
        // stored buffer.
        info = tiles.GetValueOrDefault(key, TileInfo.Empty);
        if (info.State == Result.Ok)
        {
            // The stored buffer is rewound and copied into a fresh, flipped buffer, so the caller
            // can read and keep it without moving the stored buffer's position.
            ByteBuffer stored = buffers.GetValueOrDefault(key, null)?.Rewind();
            if (stored != null)
            {
                ByteBuffer copy = ByteBuffer.Allocate(stored.Remaining);
                copy.PutFromBuffer(stored, -1);
                copy.Flip();
                return copy;
            }
            return null;
        }
        return null;
    }

    protected override void SaveGeoReference(Raster raster)
    {
    }

    protected override void SaveMetadata(DatasetInfo info)
    {
    }

    /// <summary>
    /// The state is always recorded. Bytes are replaced for Ok tiles with data and kept for Ok
    /// tiles without; otherwise any stored bytes are removed and disposed.
    /// </summary>
    protected override void StoreTile(PatchKey key, TileInfo info, ByteBuffer data = null)
    {
        tiles.SetValue(key, info);
        if (info.State == Result.Ok && data != null)
        {
            ByteBuffer buffer = buffers.GetValueOrDefault(key, null);
            // The existing buffer is reused only when its capacity equals the incoming byte count;
            // otherwise a new one replaces it and the old one is disposed.
            if (buffer == null || buffer.Capacity != data.Remaining)
            {
                buffer = ByteBuffer.Allocate(data.Remaining);
                ByteBuffer previous = buffers.SetValue(key, buffer);
                if (previous != null)
                {
                    previous.Dispose();
                }
            }
            // Writing starts from the stored buffer's beginning.
            buffer.Rewind().PutFromBuffer(data, -1);
            return;
        }
        // An Ok tile without data is a change of its reference count only, so its bytes stay.
        if (info.State == Result.Ok)
        {
            return;
        }
        ByteBuffer removed = buffers.Remove(key, null);
        if (removed != null)
        {
            removed.Dispose();
        }
    }

    protected override void WriteHeader(int value)
    {
    }

    protected override void ReleaseResources()
    {
        if (buffers != null)
        {
            // Every stored buffer is disposed with the map and the thread lock is disposed too,
            // while tile states are simply dropped.
            DictionaryDisposer<PatchKey, ByteBuffer>.DisposeValues(buffers);
            buffers = null;
        }
        if (threadLock != null)
        {
            threadLock.Dispose();
            threadLock = null;
        }
        tiles = null;
        base.ReleaseResources();
    }

    internal PyramidTileCache(SwitchState mode, int size, int tileSize, int padding, Raster raster, Fit flags, RenderFlags2 projection)
        : base(mode, size, tileSize, padding, Guid128.Empty, flags, projection)
    {
        threadLock = new ThreadLock();
        // One equality instance is shared by both maps.
        Equality<PatchKey> equality = new Equality<PatchKey>(DefaultEquality<PatchKey>.Default);
        tiles = new ConfigHashMap<PatchKey, TileInfo>(equality, 12);
        buffers = new ConfigHashMap<PatchKey, ByteBuffer>(equality, 12);
        Initialize(raster, null, 0);
    }
}
