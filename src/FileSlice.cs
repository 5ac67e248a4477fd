sealed class FileSlice : FileBase {

    [Borrowed] FileHandle npeer;
    readonly long noffset;
    public override bool CanRead { get { return npeer.CanRead; } }
    public override bool CanWrite { get { return npeer.CanWrite; } }
    public override bool IsMemoryBacked { get { return npeer.IsMemoryBacked; } }
    public override bool IsFixedSize { get { return npeer.IsFixedSize; } }
    public override FilePath Path { get { return npeer.Path; } }
    public override void Flush() { npeer.Flush(); }
    public override void SetLength(long x) { npeer.SetLength(x + noffset); }
    public override long GetLength() { return npeer.GetLength() - noffset; }
    public override long GetTimestamp() { return npeer.GetTimestamp(); }
    public override FileHandle Slice(long x) { FileHandle peer = ((FileHandle)npeer.TryAcquire()).Slice(noffset + x);  Dispose();  return peer; }
    public override int Read(long a, ByteBuffer b, int c = -1, int d = -1) { return npeer.Read(noffset + a, b, c, d); }
    public override void SetTimestamp(long x) { npeer.SetTimestamp(x); }
    public override void Write(long a, ByteBuffer b, int c = -1, int d = -1) { npeer.Write(noffset + a, b, c, d); }

    protected override void ReleaseResources() {
        if (npeer != null) { npeer.Dispose(); npeer = null; }
        base.ReleaseResources();
    }

    internal FileSlice([Borrowed] FileHandle a, long b) {
        npeer = a;
        noffset = b;
    }
}
