/*
 * Serves reads and writes on a backing file through fixed-size pages kept in a shared
 * FixedSizeBuffer, where each page of this file occupies a slot, called a unit, that the cache
 * hands out. The constructor registers this object with the cache and keeps the returned source
 * id, which every later cache call passes. Read and Write split a byte range into page indexes,
 * acquire a unit for each page and copy between the caller's buffer and the page buffer at unit <<
 * nbuffer_shift. LoadPage and StorePage move one whole page between a unit and the backing file.
 * All cache calls run between EnterLock and ExitLock.
 */
using System;

sealed partial class CachedFile : FileBase, IBitWriter {
    /// <summary>
    /// nsize is the logical length seen by callers and can run ahead of the backing file until the
    /// pages are stored. nlast_page is the index of the page holding the last byte, or -1 when
    /// nsize is 0.
    /// </summary>
    long nsize, nlast_page;
    [Borrowed] ByteBuffer npage_buffer;
    readonly int nbuffer_length;
    readonly int nbuffer_shift;
    readonly int nsource_id;
    [Borrowed] FileHandle nbacking;
    /// <summary>
    /// Highest page index known to exist in the backing file, or -1 when none does; pages above it
    /// are never read from the backing file.
    /// </summary>
    long nlast_stored_page;
    public override bool CanRead { get { return nbacking.CanRead; } }
    public override bool CanWrite { get { return nbacking.CanWrite; } }
    public override bool IsMemoryBacked { get { return nbacking.IsMemoryBacked; } }
    public override bool IsFixedSize { get { return nbacking.IsFixedSize; } }
    public override FilePath Path { get { return nbacking.Path; } }

    public void DetachPage(int unit, bool uponly_request) { }

    /// <summary>
    /// Pages above nlast_stored_page have nothing stored yet, so the unit is left untouched.
    /// Otherwise a full page length is read at the page's byte offset.
    /// </summary>
    public void LoadPage(int unit, int position, long file_position, int count) {
        if (file_position > nlast_stored_page) {
            return;
        }
        int offset = unit << nbuffer_shift;
        long file_offset = file_position << nbuffer_shift;
        if (count > 0) {
            nbacking.Read(file_offset, npage_buffer, offset, nbuffer_length);
        }
    }

    public bool CanReleasePage(int unit, bool uponly_request) {
        return false;
    }

    /// <summary>
    /// Raises nlast_stored_page so the page can be loaded again later. The write is cut at the
    /// logical end: with 4096-byte pages and nsize 10000, page 2 starts at 8192 and writes only
    /// 1808 bytes.
    /// </summary>
    public void StorePage(int unit, int position, long file_position, bool fetch) {
        if (file_position > nlast_stored_page) {
            nlast_stored_page = file_position;
        }
        int offset = unit << nbuffer_shift;
        long file_offset = file_position << nbuffer_shift;
        nbacking.Write(file_offset, npage_buffer, offset, (int)Math.Min(nsize - file_offset, nbuffer_length));
    }

    /// <summary>
    /// Invalidating the source under the lock comes before flushing the backing file.
    /// </summary>
    public override void Flush() {
        if (!CanWrite) { return; }
        ncache.EnterLock();
        try {
            ncache.InvalidateSource(nsource_id);
        }
        finally { ncache.ExitLock(); }
        nbacking.Flush();
    }

    public override long GetLength() {
        return nsize;
    }

    public override long GetTimestamp() {
        return nbacking.GetTimestamp();
    }

    public override int Read(long position, ByteBuffer buffer, int offset = -1, int count = -1) {
        ArchiveIoException.ThrowIfCannotRead(this);
        offset = ResolveOffset(buffer, offset);
        count = ResolveLength(buffer, count);
        ncache.EnterLock();
        try {
            // Clamps count to the bytes left before nsize, so reading at or past the end returns
            // 0.
            count = (int)Math.Min(nsize - position, count);
            if (count <= 0) { return 0; }
            long document_floor = position >> nbuffer_shift;
            long document_ceiling = ((position + count) - 1) >> nbuffer_shift;
            // Example with 4096-byte pages, position 5000 and count 5000: pages 1 and 2. Page 1
            // has doffset 904, so it copies 3192 bytes from offset 904. Page 2 has doffset -3192,
            // so dstart is 0 and dlength is 1808, which copies the remaining 1808 bytes.
            for (long p = document_floor; p <= document_ceiling; ++p) {
                long doffset = position - (p << nbuffer_shift);
                int dstart = (int)Math.Max(0, doffset);
                int dlength = (int)Math.Min(nbuffer_length, count + doffset);
                int unit = ncache.AcquirePage(nsource_id, p, WriteMode2.None);
                npage_buffer.CopyRange((unit << nbuffer_shift) + dstart, buffer, offset, dlength - dstart);
                offset += dlength - dstart;
            }
            return count;
        }
        finally { ncache.ExitLock(); }
    }

    public override void SetLength(long length) {
        ArchiveIoException.ThrowIfCannotWrite(this);
        ncache.EnterLock();
        try {
            nbacking.SetLength(length);
            length = nbacking.GetLength();
            if (length < nsize) {
                // Pages past the new last page are handed to InsertPages. With 4096-byte pages, an
                // old size of 20000 and a new size of 5000, that covers pages 2 to 4, a count of
                // 3. A new size of 0 gives a floor of 0, because -1 >> 12 is -1.
                long processed_floor = ((length - 1L) >> nbuffer_shift) + 1L;
                long processed_ceiling = ((nsize - 1L) >> nbuffer_shift);
                if (processed_floor <= processed_ceiling) {
                    ncache.InsertPages(nsource_id, processed_floor, processed_ceiling - processed_floor + 1L);
                }
            }
            nsize = length;
            nlast_page = ((nsize - 1L) >> nbuffer_shift);
        }
        finally { ncache.ExitLock(); }
    }
    public override void SetTimestamp(long ticks) {
        nbacking.SetTimestamp(ticks);
    }

    public override void Write(long position, ByteBuffer buffer, int offset = -1, int count = -1) {
        ArchiveIoException.ThrowIfCannotWrite(this);
        offset = ResolveOffset(buffer, offset);
        count = ResolveLength(buffer, count);
        ncache.EnterLock();
        try {
            // nsize grows before any page is touched, so StorePage writes the new bytes up to the
            // new end.
            if ((position + count) > nsize) {
                nsize = position + count;
                nlast_page = ((nsize - 1L) >> nbuffer_shift);
            }
            long document_floor = position >> nbuffer_shift;
            long document_ceiling = ((position + count) - 1) >> nbuffer_shift;
            for (long p = document_floor; p <= document_ceiling; ++p) {
                long doffset = position - (p << nbuffer_shift);
                int dstart = (int)Math.Max(0, doffset);
                int dlength = (int)Math.Min(nbuffer_length, count + doffset);
                // Overwrite is requested only when this copy covers the whole page, from byte 0
                // for a full page length; a partial page uses None.
                int unit = ncache.AcquirePage(nsource_id, p, (dstart == 0 && dlength == nbuffer_length) ? WriteMode2.Overwrite : WriteMode2.None);
                ncache.SetReady(unit, true);
                buffer.CopyRange(offset, npage_buffer, (unit << nbuffer_shift) + dstart, dlength - dstart);
                offset += dlength - dstart;
            }
        }
        finally { ncache.ExitLock(); }
    }

    protected override void ReleaseResources() {
        if (ncache != null) {
            ncache.EnterLock();
            try {
                // A failure to unregister is logged and not rethrown, so the backing file and page
                // buffer are still disposed.
                ncache.UnregisterSource(nsource_id, nbacking.IsFixedSize);
            }
            catch (ArchiveIoException x) {
                if (Logger.CheckVerbosityAbove(TypeTag)) {
                    Logger.Say(TypeTag, x);
                }
            }
            finally { ncache.ExitLock(); }
            ncache = null;
        }
        if (nbacking != null) {
            nbacking.Dispose();
            nbacking = null;
        }
        if (npage_buffer != null) {
            npage_buffer.Dispose();
            npage_buffer = null;
        }
        base.ReleaseResources();
    }

    internal CachedFile([Borrowed] FileHandle file, FixedSizeBuffer cache, bool fresh) {
        try {
            nbacking = file;
            ncache = cache;
            npage_buffer = cache.PageBuffer.AsByteBuffer();
            nbuffer_length = cache.PageSize;
            // The page size must be a power of two, since every page index and offset is computed
            // by shifting.
            nbuffer_shift = MathUtil.Log2((long)nbuffer_length);
            nsize = file.GetLength();
            cache.EnterLock();
            try {
                nsource_id = cache.RegisterSource(this);
            }
            finally { cache.ExitLock(); }
            this.nlast_page = ((this.nsize - 1L) >> nbuffer_shift);
            // A fresh file has no stored pages yet, so no page is loaded from the backing file
            // until it has been stored.
            nlast_stored_page = fresh? -1L: this.nlast_page;
        }
        catch (Exception) {
            Dispose();
            throw;
        }
    }
}
