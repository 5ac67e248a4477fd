using System.IO;

internal sealed class BoolSerializer2 : Serializer<bool>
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
