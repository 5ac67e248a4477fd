/// <summary>
/// Read-only, fixed-size file whose content is a ByteBuffer. Its length is the buffer's Capacity,
/// and its timestamp is the clock reading at construction. Read clamps count to the bytes left
/// after position and returns 0 at or past the end. SetLength accepts only the current length, and
/// all other writes throw. WithCache returns this object itself instead of wrapping it in a
/// CachedFile. Disposing the file disposes the buffer.
/// </summary>
sealed class MemoryFile : FileBase {

    [Borrowed] ByteBuffer ncontent;
    FilePath nname;
    readonly long ntimestamp;
    public override bool CanWrite { get { return false; } }
    public override bool IsMemoryBacked { get { return true; } }
    public override bool IsFixedSize { get { return true; } }
    public override FilePath Path { get { return nname; } }

    public override FileHandle WithCache(FixedSizeBuffer buffering_scheme) { return this; }
    public override void Flush() { }
    public override long GetLength() { return ncontent.Capacity; }
    public override long GetTimestamp() { return ntimestamp; }

    public override int Read(long position, ByteBuffer buf, int offset = -1, int count = -1) {
        offset = ResolveOffset(buf, offset);
        count = MathUtil.Min((int)(ncontent.Capacity - position), ResolveLength(buf, count));
        if (count <= 0) { return 0; }
        ncontent.CopyRange((int)position, buf, offset, count);
        return count;
    }

    public override void SetLength(long position) {
        if (position != ncontent.Capacity) { throw ArchiveIoException.ForNoWriteAccess("File_Memory.SetLength", nname); }
    }

    public override void SetTimestamp(long timestamp) { throw ArchiveIoException.ForNoWriteAccess("File_Memory.SetTimestamp", nname); }
    public override void Write(long position, ByteBuffer buffer, int offset = -1, int count = -1) { throw ArchiveIoException.ForNoWriteAccess("File_Memory.Write", nname); }

    protected override void ReleaseResources() {
        if (ncontent != null) { ncontent.Dispose(); ncontent = null; }
        nname = null;
        base.ReleaseResources();
    }

    internal MemoryFile(FilePath name, [Borrowed] ByteBuffer content) {
        nname = name;
        ncontent = content;
        ntimestamp = Clock.CurrentTicks;
    }
}
