/// <summary>
/// Presents the peer file as if it started at byte noffset. Read and Write add noffset to the
/// position, GetLength subtracts it and SetLength adds it back. Flag, path, flush and timestamp
/// calls go straight to the peer. Slice on a slice acquires the peer, slices it at the combined
/// offset and disposes this slice, so the result sits directly on the peer. For example, slicing at
/// 100 and then at 50 gives one slice at 150. Disposing a slice disposes its peer.
/// </summary>
sealed class FileSlice : FileBase {

    [Borrowed] FileHandle npeer;
    readonly long noffset;
    public override bool CanRead { get { return npeer.CanRead; } }
    public override bool CanWrite { get { return npeer.CanWrite; } }
    public override bool IsMemoryBacked { get { return npeer.IsMemoryBacked; } }
    public override bool IsFixedSize { get { return npeer.IsFixedSize; } }
    public override FilePath Path { get { return npeer.Path; } }
    public override void Flush() { npeer.Flush(); }
    public override void SetLength(long position) { npeer.SetLength(position + noffset); }
    public override long GetLength() { return npeer.GetLength() - noffset; }
    public override long GetTimestamp() { return npeer.GetTimestamp(); }
    public override FileHandle Slice(long position) { FileHandle peer = ((FileHandle)npeer.TryAcquire()).Slice(noffset + position);  Dispose();  return peer; }
    public override int Read(long position, ByteBuffer buffer, int offset = -1, int count = -1) { return npeer.Read(noffset + position, buffer, offset, count); }
    public override void SetTimestamp(long timestamp) { npeer.SetTimestamp(timestamp); }
    public override void Write(long position, ByteBuffer buffer, int offset = -1, int count = -1) { npeer.Write(noffset + position, buffer, offset, count); }

    protected override void ReleaseResources() {
        if (npeer != null) { npeer.Dispose(); npeer = null; }
        base.ReleaseResources();
    }

    internal FileSlice([Borrowed] FileHandle file, long offset) {
        npeer = file;
        noffset = offset;
    }
}
