internal partial struct Guid128
{
    /// <summary>The identifier in the 16 bytes at <paramref name="offset"/>: high half first, each big-endian.</summary>
    public static Guid128 FromBytes(sbyte[] bytes, int offset)
    {
        long high = 0L, low = 0L;
        for (int i = 0; i < 8; i++)
        {
            high = (high << 8) | (byte)bytes[offset + i];
            low = (low << 8) | (byte)bytes[offset + 8 + i];
        }
        return new Guid128(high, low);
    }

    /// <summary>Same as <see cref="FromBytes"/>.</summary>
    public static Guid128 Parse(sbyte[] bytes, int offset) => FromBytes(bytes, offset);

    public static Guid128 FromSignedBytes(sbyte[] bytes, int offset) => FromBytes(bytes, offset);
}
