using System.IO;

internal sealed class GuidSerializer : Serializer<System.Guid>
{
    public override System.Guid Read(BinaryReader reader)
    {
        return new System.Guid(reader.ReadBytes(16));
    }

    public override void Write(System.Guid value, BinaryWriter writer)
    {
        writer.Write(value.ToByteArray());
    }
}
