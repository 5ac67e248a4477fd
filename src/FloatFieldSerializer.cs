using System.IO;

internal sealed class FloatFieldSerializer : Serializer<float>
{
    public override float Read(BinaryReader reader)
    {
        return reader.ReadSingle();
    }

    public override void Write(float value, BinaryWriter writer)
    {
        writer.Write(value);
    }
}
