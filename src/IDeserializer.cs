/// <summary>Reads and writes values of one type in an object archive.</summary>
internal interface IDeserializer<T>
{
    T Read(BinaryStream2 stream);

    void Write(BinaryStream2 stream, T value);

    /// <summary>
    /// An array written by WriteArray with the same flag: its length, then each value. With
    /// nullable set the length is a var-length number where -1 stands for a null array; without
    /// it, a plain Int32.
    /// </summary>
    T[] ReadArray(BinaryStream2 stream, bool nullable)
    {
        long length = nullable ? ArrayUtil.ReadLength(stream) : stream.ReadInt32();
        if (length < 0)
            return null;
        T[] values = new T[length];
        for (int i = 0; i < values.Length; i++)
            values[i] = Read(stream);
        return values;
    }

    void WriteArray(BinaryStream2 stream, T[] values, bool nullable)
    {
        if (nullable)
            ArrayUtil.WriteLength(stream, values == null ? -1 : values.Length);
        else
            stream.WriteInt32(values.Length);
        if (values == null)
            return;
        foreach (T value in values)
            Write(stream, value);
    }
}
