/// <summary>Reads and writes records of one fixed size (Size bytes) to a stream.</summary>
internal interface IKeyComparer<T>
{
    int Size { get; }

    T Read(BinaryStream stream);

    void Write(BinaryStream stream, T value);
}
