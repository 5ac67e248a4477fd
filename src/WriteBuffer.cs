/*
 * Keeps rendered tiles of the wrapped source in a TileStateTable obtained from TileStates, under
 * the source id that registration returns. The table calls back through the IBitWriter methods to
 * load, detach and release page slots, and LoadPage fills a slot by rendering the wrapped source.
 * FillTile and HasTile acquire a page and read its slot state. Dispatch and Flush mark pages
 * dirty. Every table access is bracketed by EnterLock/ExitLock, and ArchiveIoException from dirty
 * marking or unregistering is logged instead of thrown.
 */
using System;

internal sealed partial class WriteBuffer : DelegatingLayer<PyramidSourceData>, IBitWriter
{
    [Borrowed]
    private TileStateTable table;
    private readonly int sourceId;

    public override ConfigValue ToConfig() => PyramidNodeSchema.Instance.GetInstance().CachedSchema.GetPrototype().NewInstance().SetChild("source", wrapped.ToConfig()).Resolve(this);

    public override PyramidSourceData Save() => this;

    /// <inheritdoc/>
    public void DetachPage(int slot, bool release)
    {
        // Without `release` the slot's buffer is kept.
        if (release)
        {
            this.table.SetItem(slot, default);
        }
    }

    /// <inheritdoc/>
    public void LoadPage(int slot, int source, long key, int flags)
    {
        PatchKey patch = PatchKey.Of(key);
        var buffer = this.table.GetItem(slot);

        // With flags 0 nothing is rendered: the slot records only whether the wrapped source has
        // the tile (Filled or Empty), and no buffer is stored.
        if (flags == 0)
        {
            this.table.slotStates[slot] = ((IRenderTarget)wrapped).Contains(patch.Orientation, patch.Level, patch.X, patch.Y) ? Result.Filled : Result.Empty;
            this.table.SetItem(slot, default);
            return;
        }

        bool created;

        // An existing slot buffer is reused; otherwise a TileSize×TileSize buffer is created.
        if (buffer == null)
        {
            buffer = ColorBuffer.Create(TileSize, TileSize);
            created = true;
        }
        else
        {
            created = false;
        }

        this.table.slotStates[slot] = ((IRenderSurface<ColorBuffer>)wrapped).RenderAt(patch.Orientation, patch.Level, patch.X, patch.Y, buffer, 0, 0);

        // Only Filled results keep a buffer. For any other result the slot is cleared, and only a
        // buffer created here is marked dirty.
        if (this.table.slotStates[slot] != Result.Filled)
        {
            if (created)
            {
                buffer.MarkDirty();
            }

            buffer = null;
        }

        this.table.SetItem(slot, buffer);
    }

    /// <inheritdoc/>
    public bool CanReleasePage(int slot, bool force)
    {
        // A forced release is always allowed. Otherwise the slot must hold a buffer that is
        // exactly TileSize in both dimensions.
        if (force)
        {
            return true;
        }

        ColorBuffer buffer;
        if ((buffer = this.table.GetItem(slot)) == null)
        {
            return false;
        }

        if (buffer.Width4 != TileSize || buffer.Height4 != TileSize)
        {
            return false;
        }

        return true;
    }

    /// <inheritdoc/>
    public void StorePage(int slot, int source, long key, bool dirty)
    {
    }

    public override void Flush(DrawFlags flags)
    {
        base.Flush(flags);

        // When buffers are flushed, every patch of this source is marked dirty in the table.
        if (IsFlushing(flags) && (flags & DrawFlags.Buffers) != 0)
        {
            this.table.EnterLock();
            try
            {
                this.table.MarkDirty(sourceId, new TileVisit(this, PatchKey.All));
            }
            catch (ArchiveIoException ex)
            {
                if (Logger.IsEnabled(CacheUtil.LogSource))
                {
                    Logger.Error(CacheUtil.LogSource, ex);
                }
            }
            finally
            {
                this.table.ExitLock();
            }
        }
    }

    public override void Dispatch(TileVisit change)
    {
        this.table.EnterLock();
        try
        {
            this.table.MarkDirty(sourceId, change);
        }
        catch (ArchiveIoException ex)
        {
            if (Logger.IsEnabled(CacheUtil.LogSource))
            {
                Logger.Error(CacheUtil.LogSource, ex);
            }
        }
        finally
        {
            this.table.ExitLock();
        }

        // The change is forwarded with this layer as sender after the table has been marked, even
        // if marking raised ArchiveIoException.
        base.Dispatch(change.WithSender(this));
    }

    protected override void ReleaseResources()
    {
        if (this.table != null)
        {
            this.table.EnterLock();
            try
            {
                // The source is unregistered under the lock before the table is disposed.
                this.table.UnregisterSource(sourceId, false);
            }
            catch (ArchiveIoException ex)
            {
                if (Logger.IsEnabled(CacheUtil.LogSource))
                {
                    Logger.Error(CacheUtil.LogSource, ex);
                }
            }
            finally
            {
                this.table.ExitLock();
            }

            this.table.Dispose();
            this.table = default;
        }

        base.ReleaseResources();
    }

    protected override Result FillTile(Orientation orientation, int level, int x, int y, ColorBuffer buffer, int offsetX, int offsetY)
    {
        long key = PatchKey.Of(orientation, level, x, y);
        table.EnterLock();

        Result result;
        try
        {
            // Acquiring the page in Read mode supplies the slot whose state decides the result.
            int slot = table.AcquirePage(sourceId, key, WriteMode2.Read);

            if ((result = this.table.slotStates[slot]) == Result.Filled)
            {
                // A Filled slot's buffer is copied into the caller's buffer at the requested
                // offset.
                table.GetItem(slot).CopyTo(buffer, offsetX, offsetY, -1, -1, 0, 0, 1, 1, ErrorCode.None);
            }
            else if (result == Result.Failed)
            {
                // A failed page is evicted for this key.
                table.EvictPage(sourceId, key);
            }
        }
        finally
        {
            table.ExitLock();
        }

        // The result is returned only after the lock is released.
        return result;
    }

    protected override bool HasTile(Orientation orientation, int level, int x, int y)
    {
        var key = PatchKey.Of(orientation, level, x, y);
        table.EnterLock();

        try
        {
            int slot = table.AcquirePage(sourceId, key, WriteMode2.Probe);
            // Only a Filled slot counts as an existing tile.
            return table.slotStates[slot] == Result.Filled;
        }
        finally
        {
            table.ExitLock();
        }
    }

    internal WriteBuffer([Borrowed] PyramidSourceData source) : base(source)
    {
        try
        {
            this.table = TileStates.Acquire();
            this.table.EnterLock();
            try
            {
                sourceId = this.table.RegisterSource(this);
            }
            finally
            {
                this.table.ExitLock();
            }
        }
        catch(Exception)
        {
            Dispose();
            throw;
        }
    }
}
