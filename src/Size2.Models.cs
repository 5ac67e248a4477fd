internal partial struct Size2
{
    /// <summary>The binary form: two ints.</summary>
    public static readonly IDeserializer<Size2> Format = new Size2Serializer();

    public Size2 Offset(int x, int y) => new Size2(X + x, Y + y);
}

internal sealed class Size2Serializer : SerializerBase<Size2>
{
    public override Size2 ReadValue(BinaryStream2 stream)
    {
        int x = stream.ReadInt32();
        return new Size2(x, stream.ReadInt32());
    }

    public override void WriteValue(BinaryStream2 stream, Size2 value)
    {
        stream.WriteInt32(value.X);
        stream.WriteInt32(value.Y);
    }
}
