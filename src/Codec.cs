/// <summary>Converts values to and from their array form, besides the binary form.</summary>
internal interface Codec<T> : ISerializer<T>
{
    /// <summary>The value in the array, or fallback when the array does not hold one.</summary>
    T Read(ArrayReader reader, T fallback = default);

    ArrayBuilder Baked(T value);

    T Decode(ArrayReader reader, T fallback = default) => Read(reader, fallback);

    ArrayBuilder Serialize(T value) => Baked(value);
}
