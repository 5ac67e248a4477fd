using System.IO;

internal sealed class StringSerializer : Serializer<string>
{
    public override string Read(BinaryReader reader)
    {
        return reader.ReadString();
    }

    public override void Write(string value, BinaryWriter writer)
    {
        writer.Write(value);
    }
}
