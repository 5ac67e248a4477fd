/// <summary>Reads and writes values of one type in an object archive.</summary>
internal interface IDeserializer<T>
{
    T Read(BinaryStream2 stream);

    void Write(BinaryStream2 stream, T value);
}
