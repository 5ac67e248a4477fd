using System.IO;

internal sealed class BoolFieldSerializer : Serializer<bool>
{
    public override bool Read(BinaryReader reader)
    {
        return reader.ReadBoolean();
    }

    public override void Write(bool value, BinaryWriter writer)
    {
        writer.Write(value);
    }
}
