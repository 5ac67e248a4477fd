using System;

/// <summary>
/// Base of the binary serializers. Subclasses override one pair of the read/write hooks: each
/// hook defaults to the next one (Read, ReadBinary, Deserialize, ReadValue).
/// </summary>
internal abstract class SerializerBase<T> : IDeserializer<T>
{
    public virtual T Read(BinaryStream2 stream) => ReadBinary(stream);

    public virtual void Write(BinaryStream2 stream, T value) => WriteBinary(stream, value);

    public virtual T ReadBinary(BinaryStream2 stream) => Deserialize(stream);

    public virtual void WriteBinary(BinaryStream2 stream, T value) => Serialize(stream, value);

    public virtual T Deserialize(BinaryStream2 stream) => ReadValue(stream);

    public virtual void Serialize(BinaryStream2 stream, T value) => WriteValue(stream, value);

    public virtual T ReadValue(BinaryStream2 stream) =>
        throw new NotSupportedException(GetType().Name + " has no binary form.");

    public virtual void WriteValue(BinaryStream2 stream, T value) =>
        throw new NotSupportedException(GetType().Name + " has no binary form.");

    /// <summary>The sum of two values, for serializers of vector types.</summary>
    protected virtual T Add(T a, T b) => throw new NotSupportedException(typeof(T).Name + " has no addition.");

    protected virtual T Subtract(T a, T b) => throw new NotSupportedException(typeof(T).Name + " has no subtraction.");
}
