abstract partial class FileBase : DisposableBase, FileHandle {

    public abstract bool IsMemoryBacked { get; }

    public abstract void Flush();
    public abstract long GetLength();
    public abstract long GetTimestamp();

    // It is expected that the implementing code will set the length of the backing file if needed.
    public abstract void SetLength(long position);

    // It is expected that the implementing code will set the timestamp of the backing file if needed.
    public abstract void SetTimestamp(long timestamp);

    // It is expected that the reading code will handle the length of the backing file and return
    // fewer bytes than requested or even 0 at the end of the file.
    public abstract int Read(long position, ByteBuffer buffer, int offset = -1, int count = -1);

    public abstract void Write(long position, ByteBuffer buffer, int offset = -1, int count = -1);

    public virtual bool CanRead { get { return true; } }
    public virtual bool CanWrite { get { return true; } }
    public virtual bool IsFixedSize { get { return false; } }
    public virtual FilePath Path { get { return FilePath.Empty; } }

    public FileHandle AsFile() { return (FileHandle)TryAcquire(); }
    public virtual FileHandle WithCache(FixedSizeBuffer buffering_scheme) { return new CachedFile(this, buffering_scheme, false); }
    public virtual FileHandle Slice(long position) { return new FileSlice(this, position); }

    // This is all but equivalent to a loop with Read(). The only difference is that it throws in
    // case of prematurely finding the end of the file.
    public virtual void ReadAll(long position, ByteBuffer buffer, int offset = -1, int count = -1) {
        offset = ResolveOffset(buffer, offset);
        count = ResolveLength(buffer, count);
        while (count > 0) {
            int k = this.Read(position, buffer, offset, count);
            if (k == 0) {
                throw ArchiveIoException.FromKind("FileBase.ReadAll", Path, FileErrorCode.IO_ReadPastEndOfFile);
            }
            position += k;
            offset += k;
            count -= k;
        }
    }

    public BinaryStream OpenBuffered(string character_set = null) {
        return BufferedStreamFactory.CreateReader(AcquireBuffered(), character_set);
    }

    public virtual FileHandle AsReadOnly() {
        ArchiveIoException.ThrowIfCannotRead(this);
        if (CanWrite) { return new ReadOnlyFile(this); }
        return this;
    }

    // Implementing code with more specialized direct-IO capabilities should override this method.
    public virtual BinaryStream AcquireBuffered(int capacity = 65536, bool shareable = true) {
        return new BufferedFileStream(this, capacity, shareable);
    }

    protected FileBase() : base(false) {
        // Empty.
    }

    #region Parameter checking

    protected static int ResolveOffset(ByteBuffer buffer, int offset) { if (offset == -1) { offset = buffer.Position; } return offset; }
    protected static int ResolveLength(ByteBuffer buffer, int length) { if (length == -1) { return buffer.Remaining; } return length; }

    #endregion Parameter checking
}
