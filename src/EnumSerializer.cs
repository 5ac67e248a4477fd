using System.IO;

internal sealed class EnumSerializer : Serializer<Context>
{
    public override Context Read(BinaryReader reader)
    {
        return (Context)reader.ReadString();
    }

    public override void Write(Context value, BinaryWriter writer)
    {
        writer.Write((string)value);
    }
}
