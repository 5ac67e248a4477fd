/// <summary>The archive reads and writes bytes like its stream, so it passes for either side of one.</summary>
internal sealed partial class BinaryStream2 : ByteReader, ISerializableStream
{
    public int ReadInto(ByteBuffer buffer) => stream.ReadInto(buffer);

    /// <summary>A node's unit of measure as an object (null allowed); read back by ReadObject.</summary>
    public void WriteMetadata(UnitOfMeasure metadata) => WriteObject(metadata);

    /// <summary>An int array after its count (WriteArray); null writes -1.</summary>
    public void WriteInt32Array(int[] values) => WriteArray(values);
}
