/// <summary>The reading side of a <see cref="BinaryStream"/>.</summary>
internal interface ByteReader
{
    /// <summary>The next byte as 0..255, or -1 at the end.</summary>
    int ReadByte();

    int ReadInto(ByteBuffer buffer);

    void ReadAll(ByteBuffer buffer);

    sbyte ReadSByte();

    int ReadUInt8();

    int ReadInt32();

    long ReadInt64();

    long ReadLong() => ReadInt64();
    int ReadUByte() => ReadUInt8();
    void ReadFully(ByteBuffer buffer) => ReadAll(buffer);
    void ReadBuffer(ByteBuffer buffer) => ReadAll(buffer);
    long Read(ByteBuffer buffer) => ReadInto(buffer);
}
