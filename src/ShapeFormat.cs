/// <summary>Whole objects in an object archive over a byte stream.</summary>
internal static class ShapeFormat
{
    /// <summary>Reads one object written by Write; null for a null object.</summary>
    public static ISerializable Read(BinaryStream stream) => new BinaryStream2(stream).ReadObject();

    /// <summary>Writes the object with its type name and schema version.</summary>
    public static void Write(ISerializable value, BinaryStream stream) => new BinaryStream2(stream).WriteObject(value);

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
