sealed class ReadOnlyFile : FileBase {
    [Borrowed] FileHandle npeer;
    public override bool CanRead { get { return true; } }
    public override bool CanWrite { get { return false; } }
    public override bool IsMemoryBacked { get { return npeer.IsMemoryBacked; } }
    public override FilePath Path { get { return npeer.Path; } }
    public override void Flush() { }
    public override void SetLength(long x) { throw ArchiveIoException.ForNoWriteAccess("File_ReadOnly.SetLength", Path); }
    public override long GetLength() { return npeer.GetLength(); }
    public override long GetTimestamp() { return npeer.GetTimestamp(); }
    public override int Read(long a, ByteBuffer b, int c = -1, int d = -1) { return npeer.Read(a, b, c, d); }
    public override FileHandle AsReadOnly() { return this; }
    public override void SetTimestamp(long a) { throw ArchiveIoException.ForNoWriteAccess("File_ReadOnly.SetTimestamp", Path); }
    public override void Write(long a, ByteBuffer b, int c = -1, int d = -1) { throw ArchiveIoException.ForNoWriteAccess("File_ReadOnly.Write", Path); }

    protected override void ReleaseResources() {
        if (npeer != null) { npeer.Dispose(); npeer = null; }
        base.ReleaseResources();
    }

    internal ReadOnlyFile([Borrowed] FileHandle a) {
        npeer = a;
    }
}
