using System.IO;

internal sealed class FilePathSerializer : Serializer<FilePath>
{
    public override FilePath Read(BinaryReader reader)
    {
        return FilePath.Parse(reader.ReadString());
    }

    public override void Write(FilePath value, BinaryWriter writer)
    {
        writer.Write(value.ToString());
    }
}
