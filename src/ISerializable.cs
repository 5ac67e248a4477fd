/// <summary>
/// An object stored in a <see cref="BinaryStream2"/>: Encode writes its state, Decode reads it
/// back and returns the object to use (usually itself).
/// </summary>
internal interface ISerializable
{
    ReadContext Schema { get; }

    int ChildCount { get; }

    int TotalCount { get; }

    ISerializable Decode(int version, BinaryStream2 stream);

    void Encode(int version, BinaryStream2 stream);
}
