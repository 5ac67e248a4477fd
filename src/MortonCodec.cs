/// <summary>
/// Morton (Z-order) codes of cell coordinates: the bits of X fill the even bit positions and the
/// bits of Y the odd ones, so (1, 0) is 1, (0, 1) is 2 and (1, 1) is 3.
/// </summary>
internal static class MortonCodec
{
    public static long Encode(Size2 coord)
    {
        return Spread((uint)coord.X) | (Spread((uint)coord.Y) << 1);
    }

    public static Size2 Decode(long code)
    {
        return new Size2((int)Compact(code), (int)Compact(code >> 1));
    }

    /// <summary>
    /// Moves the 32 bits of value to the even bit positions of the result.
    /// </summary>
    private static long Spread(uint value)
    {
        ulong x = value;
        x = (x | (x << 16)) & 0x0000FFFF0000FFFFUL;
        x = (x | (x << 8)) & 0x00FF00FF00FF00FFUL;
        x = (x | (x << 4)) & 0x0F0F0F0F0F0F0F0FUL;
        x = (x | (x << 2)) & 0x3333333333333333UL;
        x = (x | (x << 1)) & 0x5555555555555555UL;
        return (long)x;
    }

    /// <summary>
    /// Gathers the even bits of code into the low 32 bits.
    /// </summary>
    private static long Compact(long code)
    {
        ulong x = (ulong)code & 0x5555555555555555UL;
        x = (x | (x >> 1)) & 0x3333333333333333UL;
        x = (x | (x >> 2)) & 0x0F0F0F0F0F0F0F0FUL;
        x = (x | (x >> 4)) & 0x00FF00FF00FF00FFUL;
        x = (x | (x >> 8)) & 0x0000FFFF0000FFFFUL;
        x = (x | (x >> 16)) & 0x00000000FFFFFFFFUL;
        return (long)x;
    }
}
