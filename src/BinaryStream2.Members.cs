/// <summary>The archive reads and writes bytes like its stream, so it passes for either side of one.</summary>
internal sealed partial class BinaryStream2 : ByteReader, ISerializableStream
{
    public int ReadInto(ByteBuffer buffer) => stream.ReadInto(buffer);

    /// <summary>An int array after its count (WriteArray); null writes -1.</summary>
    public void WriteInt32Array(int[] values) => WriteArray(values);
}
