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

    bool IDataStream.ajnc => CanRead;
    bool IDataStream.ajnd => CanWrite;
    FilePath IDataStream.ajng => Path;
    FilePath Location => Path;
    int ReadInto(long position, ByteBuffer buffer, int offset = -1, int count = -1) => Read(position, buffer, offset, count);
    void WriteBuffer(long position, ByteBuffer buffer, int offset = -1, int count = -1) => Write(position, buffer, offset, count);
    BinaryStream StreamCreate(int capacity, bool shareable) => AcquireBuffered(capacity, shareable);
    bool IsClosed => State >= DisposeState.Disposing;
    FileHandle ToDataStream() => AsFile();
    FileHandle __na563f54185f098a16a76fcc3() => AsFile();
    FileHandle SkipTo(long position) => Slice(position);
    void Preallocate(long length) => SetLength(length);
    void __n4c4f833397b286e6239c2ee1(long length) => SetLength(length);
    void WriteAt(long position, ByteBuffer buffer, int offset = -1, int count = -1) => Write(position, buffer, offset, count);
    void __n0ab6e139475f28f495351a72(long position, ByteBuffer buffer, int offset, int count) => Write(position, buffer, offset, count);
    void __n61d9464c03ce779de432cf09(long position, ByteBuffer buffer, int offset, int count) => ReadAll(position, buffer, offset, count);
}
