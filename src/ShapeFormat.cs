/// <summary>Whole objects in an object archive over a byte stream.</summary>
internal static class ShapeFormat
{
    /// <summary>Reads one object written by Write; null for a null object.</summary>
    public static ISerializable Read(BinaryStream stream) => new BinaryStream2(stream).ReadObject();

    /// <summary>Writes the object with its type name and schema version.</summary>
    public static void Write(ISerializable value, BinaryStream stream) => new BinaryStream2(stream).WriteObject(value);

    /// <summary>The binary form of an int: four bytes.</summary>
    public static readonly IDeserializer<int> Int = new Int32Serializer();

    /// <summary>Reads a box as six doubles: the min corner, then the max corner.</summary>
    public static Bounds32 ReadBounds(BinaryStream stream) => Bounds32.Serializer.Read(new BinaryStream2(stream));

    /// <summary>Writes a collision shape's data object (its type name, schema version and state).</summary>
    public static void WriteContainer(ISerializable data, BinaryStream stream) => Write(data, stream);

    /// <summary>The object as Write stores it, in a buffer of its own (as block storage takes it).</summary>
    public static ByteBuffer ToBuffer(ISerializable value)
    {
        MemoryDataStream stream = new MemoryDataStream(4096);
        Write(value, stream);
        stream.SwitchToRead();
        return stream.ToBuffer();
    }

    /// <summary>Reads one object from a buffer written by ToBuffer.</summary>
    public static ISerializable FromBuffer(ByteBuffer buffer) => Read(MemoryDataStream.FromBuffer(buffer));

    public static ByteBuffer Of(ISerializable value) => ToBuffer(value);

    /// <summary>An object reader over the stream.</summary>
    public static BinaryStream2 CreateValueReader(BinaryStream stream) => new BinaryStream2(stream);

    /// <summary>An object writer over the stream.</summary>
    public static BinaryStream2 CreateWriter(BinaryStream stream) => new BinaryStream2(stream);

    /// <summary>An object writer over the stream.</summary>
    public static BinaryStream2 OpenWriter(BinaryStream stream) => new BinaryStream2(stream);

    /// <summary>Writes the object to a new file at <paramref name="path"/> (replacing any file there).</summary>
    public static void Save(ISerializable value, FilePath path)
    {
        FileHandle file = PathExtensions.CreateFile(path, FileFlags.Create);
        try
        {
            BinaryStream stream = file.CreateStream(65536, true);
            try
            {
                Write(value, stream);
                stream.Flush();
            }
            finally
            {
                stream.Dispose();
            }
        }
        finally
        {
            file.Dispose();
        }
    }
}

internal sealed class Int32Serializer : SerializerBase<int>
{
    public override int ReadValue(BinaryStream2 stream) => stream.ReadInt32();

    public override void WriteValue(BinaryStream2 stream, int value) => stream.WriteInt32(value);
}
