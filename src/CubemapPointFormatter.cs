/// <summary>
/// Converts a CubeCoord to and from two encodings, each holding X, Y and the face as integers in
/// that order. Read and Baked use an array of three items, and ReadValue and WriteValue use three
/// Int32 values on a binary stream. Each reader must take the fields in the order its writer puts
/// them out.
/// </summary>
sealed class CubemapPointFormatter : SerializerBase<CubeCoord>, ISerializer<CubeCoord>, IDeserializer<CubeCoord>, Codec<CubeCoord>
{
    public CubeCoord Read(ArrayReader reader, CubeCoord fallback)
    {
        // A null reader, or one with fewer than three items, gives back the caller's fallback
        // instead of a partial coordinate.
        if (reader is null || !reader.HasCount(3))
        {
            return fallback;
        }
        int x = reader.GetItem(0).ToInt32(0);
        int y = reader.GetItem(1).ToInt32(0);
        Orientation face = (Orientation)reader.GetItem(2).ToInt32(0);
        return new CubeCoord(x, y, face);
    }
    public ArrayBuilder Baked(CubeCoord point)
    {
        return new ArrayBuilder().Append(point.X).Append(point.Y).Append((int)point.Face);
    }
    public override CubeCoord ReadValue(BinaryStream2 stream)
    {
        int x = stream.ReadInt32();
        int y = stream.ReadInt32();
        Orientation face = (Orientation)stream.ReadInt32();
        return new CubeCoord(x, y, face);
    }
    public override void WriteValue(BinaryStream2 stream, CubeCoord value)
    {
        stream.WriteInt32(value.X);
        stream.WriteInt32(value.Y);
        stream.WriteInt32((int)value.Face);
    }
}
