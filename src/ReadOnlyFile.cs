/// <summary>
/// Wraps a peer file and forwards reads, length, timestamp, path and the memory-backed flag to it.
/// It reports CanRead as true and CanWrite as false, and every write throws no-write-access while
/// Flush does nothing. AsReadOnly returns this object, so it is never wrapped twice. Disposing it
/// disposes the peer.
/// </summary>
sealed class ReadOnlyFile : FileBase {
    [Borrowed] FileHandle npeer;
    public override bool CanRead { get { return true; } }
    public override bool CanWrite { get { return false; } }
    public override bool IsMemoryBacked { get { return npeer.IsMemoryBacked; } }
    public override FilePath Path { get { return npeer.Path; } }
    public override void Flush() { }
    public override void SetLength(long position) { throw ArchiveIoException.ForNoWriteAccess("File_ReadOnly.SetLength", Path); }
    public override long GetLength() { return npeer.GetLength(); }
    public override long GetTimestamp() { return npeer.GetTimestamp(); }
    public override int Read(long position, ByteBuffer buffer, int offset = -1, int count = -1) { return npeer.Read(position, buffer, offset, count); }
    public override FileHandle AsReadOnly() { return this; }
    public override void SetTimestamp(long timestamp) { throw ArchiveIoException.ForNoWriteAccess("File_ReadOnly.SetTimestamp", Path); }
    public override void Write(long position, ByteBuffer buffer, int offset = -1, int count = -1) { throw ArchiveIoException.ForNoWriteAccess("File_ReadOnly.Write", Path); }

    protected override void ReleaseResources() {
        if (npeer != null) { npeer.Dispose(); npeer = null; }
        base.ReleaseResources();
    }

    internal ReadOnlyFile([Borrowed] FileHandle file) {
        npeer = file;
    }
}
