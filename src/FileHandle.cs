/// <summary>
/// An open file with random access by position. <see cref="FileBase"/> holds the implementation;
/// the short names are aliases used by callers.
/// </summary>
internal interface FileHandle : Disposable, BufferedByteStream, FlushTarget, IDataStream
{
    bool IsMemoryBacked { get; }
    bool CanRead { get; }
    bool CanWrite { get; }
    bool IsFixedSize { get; }
    FilePath Path { get; }

    long GetLength();
    long GetTimestamp();
    void SetLength(long position);
    void SetTimestamp(long timestamp);
    int Read(long position, ByteBuffer buffer, int offset = -1, int count = -1);
    void Write(long position, ByteBuffer buffer, int offset = -1, int count = -1);
    void ReadAll(long position, ByteBuffer buffer, int offset = -1, int count = -1);
    FileHandle AsFile();
    FileHandle WithCache(FixedSizeBuffer buffering_scheme);
    FileHandle Slice(long position);
    FileHandle AsReadOnly();
    BinaryStream OpenBuffered(string character_set = null);

    bool IDataStream.Readable => CanRead;
    bool IDataStream.Writable => CanWrite;
    FilePath IDataStream.ajng => Path;
    FilePath Location => Path;
    int ReadInto(long position, ByteBuffer buffer, int offset = -1, int count = -1) => Read(position, buffer, offset, count);
    void WriteBuffer(long position, ByteBuffer buffer, int offset = -1, int count = -1) => Write(position, buffer, offset, count);
    BinaryStream StreamCreate(int capacity, bool shareable) => AcquireBuffered(capacity, shareable);
    bool IsClosed => State >= DisposeState.Disposing;
    FileHandle ToDataStream() => AsFile();
    FileHandle AcquireFile() => AsFile();
    FileHandle SkipTo(long position) => Slice(position);
    void Preallocate(long length) => SetLength(length);
    void Resize(long length) => SetLength(length);
    void WriteAt(long position, ByteBuffer buffer, int offset = -1, int count = -1) => Write(position, buffer, offset, count);
    void WriteRange(long position, ByteBuffer buffer, int offset, int count) => Write(position, buffer, offset, count);
    void ReadRange(long position, ByteBuffer buffer, int offset, int count) => ReadAll(position, buffer, offset, count);
}
