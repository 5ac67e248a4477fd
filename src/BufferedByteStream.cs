/// <summary>A source of buffered byte streams (a file opened for stream access).</summary>
internal interface BufferedByteStream
{
    BinaryStream AcquireBuffered(int capacity = 65536, bool shareable = true);

    BinaryStream CreateStream(int capacity, bool shareable) => AcquireBuffered(capacity, shareable);
    BinaryStream OpenStream(int capacity, bool shareable) => AcquireBuffered(capacity, shareable);
    BinaryStream OpenWriter(int capacity, bool shareable) => AcquireBuffered(capacity, shareable);
    BinaryStream OpenWriteStream(int capacity, bool shareable) => AcquireBuffered(capacity, shareable);
    BinaryStream ToBinaryStream(int capacity, bool shareable) => AcquireBuffered(capacity, shareable);
    BinaryStream ToSeekableStream(int capacity, bool shareable) => AcquireBuffered(capacity, shareable);
    BinaryStream ToBufferedStream(int capacity, bool shareable) => AcquireBuffered(capacity, shareable);
    BinaryStream WithBuffer(int capacity, bool shareable) => AcquireBuffered(capacity, shareable);
    BinaryStream Buffered(int capacity, bool shareable) => AcquireBuffered(capacity, shareable);
    BinaryStream GetBufferedStream(int capacity, bool shareable) => AcquireBuffered(capacity, shareable);
}
