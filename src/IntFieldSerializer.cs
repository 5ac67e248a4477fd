using System.IO;

internal sealed class IntFieldSerializer : Serializer<int>
{
    public override int Read(BinaryReader reader)
    {
        return reader.ReadInt32();
    }

    public override void Write(int value, BinaryWriter writer)
    {
        writer.Write(value);
    }
}
