/// <summary>
/// A byte stream with a settable byte order for its multi-byte reads and writes; the callers know
/// it as <see cref="BinaryStream"/> and as ReadAheadStream2. <see cref="DataStreamBase"/> holds
/// the implementation; the short names are aliases used by callers.
/// </summary>
internal interface ReadAheadStream2 : Disposable, ByteReader, ISerializableStream, IDataStream
{
    bool CanRead { get; }
    bool CanSeek { get; }
    bool CanWrite { get; }
    long Length { get; }
    FilePath Name { get; }
    long Position { get; set; }
    ByteOrder Endianness { get; set; }
    bool IsFinished { get; }

    BinaryStream ToDataStream();
    BinaryStream CreateReadAhead(int bufferSize = 65536, int bufferCount = 16);
    BinaryStream CreateBuffered(int bufferSize = 65536);
    void CopyFrom(BinaryStream source);
    void CopyTo(BinaryStream target);
    void Finish();
    void FlushOutput();
    void PopPosition();
    void PushPosition();
    float ReadSingle();
    void ReadSingles(float[] values, int offset, int count);
    double ReadDouble();
    void ReadDoubles(double[] values, int offset, int count);
    short ReadInt16();
    void ReadInt16Array(short[] values, int offset, int count);
    void ReadInt32Array(int[] values, int offset, int count);
    void ReadInt64Array(long[] values, int offset, int count);
    void ReadSByteArray(sbyte[] values, int offset, int count);
    ByteBuffer ToBuffer();
    int ReadUInt16();
    long ReadUInt32();
    void Skip(long count);
    FileHandle CopyToStore(bool deleteOnClose = true);
    FileHandle ToByteStream(bool deleteOnClose = true) => CopyToStore(deleteOnClose);
    BinaryStream ReadAhead(int bufferSize = 65536, int bufferCount = 16) => CreateReadAhead(bufferSize, bufferCount);
    BinaryStream Buffered(int bufferSize, int bufferCount) => CreateReadAhead(bufferSize, bufferCount);
    Base85Encoding CreateTextReader(TextEncoding encoding);
    void WriteSingle(float value);
    void WriteSingles(float[] values, int offset, int count);
    void WriteDouble(double value);
    void WriteDoubles(double[] values, int offset, int count);
    void WriteInt16(short value);
    void WriteInt16Array(short[] values, int offset, int count);
    void WriteInt32(int value);
    void WriteInt32Array(int[] values, int offset, int count);
    void WriteInt64Array(long[] values, int offset, int count);
    void WriteSBytes(sbyte[] values, int offset, int count);

    ByteOrder Order { get => Endianness; set => Endianness = value; }
    bool IDataStream.Readable => CanRead;
    bool IsSeekable => CanSeek;
    bool IDataStream.Writable => CanWrite;
    long StreamPosition { get => Position; set => Position = value; }
    FilePath IDataStream.ajng => Name;
    FilePath SourcePath => Name;
    FilePath Path => Name;
    BinaryStream AsStream() => (BinaryStream)this;
    Base85Encoding AsText(TextEncoding encoding) => CreateTextReader(encoding);
    void Flush() => FlushOutput();
    void StreamFlush() => FlushOutput();
    void Commit() => Finish();
    sbyte ReadInt8() => ReadSByte();
    void WriteInt8(sbyte value) => WriteByte(value);
    double ReadFloat64() => ReadDouble();
    void WriteFloat(float value) => WriteSingle(value);
    void WriteFloats(float[] values, int offset, int count) => WriteSingles(values, offset, count);
    ByteOrder ByteOrder { get => Endianness; set => Endianness = value; }
    long StreamLength => Length;
    BinaryStream GetBaseStream() => ToDataStream();
    BinaryStream Share() => ToDataStream();
    Base85Encoding CreateWriter(TextEncoding encoding) => CreateTextReader(encoding);
    Base85Encoding ToReader(TextEncoding encoding) => CreateTextReader(encoding);
    void ReadBytes(ByteBuffer buffer) => ReadAll(buffer);
    void StreamCopyTo(BinaryStream target) => CopyTo(target);
    void WriteInt32s(int[] values, int offset, int count) => WriteInt32Array(values, offset, count);
    void WriteIndices(int[] values, int offset, int count) => WriteInt32Array(values, offset, count);
}
