using System.IO;

internal sealed class DoubleFieldSerializer : Serializer<double>
{
    public override double Read(BinaryReader reader)
    {
        return reader.ReadDouble();
    }

    public override void Write(double value, BinaryWriter writer)
    {
        writer.Write(value);
    }
}
