/// <summary>The writing side of a <see cref="BinaryStream"/>.</summary>
internal interface ISerializableStream
{
    void WriteByte(sbyte value);

    void WriteInt64(long value);

    void WriteBuffer(ByteBuffer buffer);

    void Write(ByteBuffer buffer) => WriteBuffer(buffer);

    void WriteLong(long value) => WriteInt64(value);
}
