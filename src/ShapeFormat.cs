/// <summary>Whole objects in an object archive over a byte stream.</summary>
internal static class ShapeFormat
{
    /// <summary>Reads one object written by Write; null for a null object.</summary>
    public static ISerializable Read(BinaryStream stream) => new BinaryStream2(stream).ReadObject();

    /// <summary>Writes the object with its type name and schema version.</summary>
    public static void Write(ISerializable value, BinaryStream stream) => new BinaryStream2(stream).WriteObject(value);

    /// <summary>The binary form of an int: four bytes.</summary>
    public static readonly IDeserializer<int> Int = new Int32Serializer();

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
