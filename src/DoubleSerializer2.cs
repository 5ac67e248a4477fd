using System.IO;

internal sealed class DoubleSerializer2 : Serializer<double>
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
