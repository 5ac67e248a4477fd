/// <summary>Whole objects in an object archive over a byte stream.</summary>
internal static class ShapeFormat
{
    /// <summary>Reads one object written by Write; null for a null object.</summary>
    public static ISerializable Read(BinaryStream stream) => new BinaryStream2(stream).ReadObject();

    /// <summary>Writes the object with its type name and schema version.</summary>
    public static void Write(ISerializable value, BinaryStream stream) => new BinaryStream2(stream).WriteObject(value);
}
