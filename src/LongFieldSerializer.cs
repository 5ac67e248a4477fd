using System.IO;

internal sealed class LongFieldSerializer : Serializer<long>
{
    public override long Read(BinaryReader reader)
    {
        return reader.ReadInt64();
    }

    public override void Write(long value, BinaryWriter writer)
    {
        writer.Write(value);
    }
}
