/*
 * Narrows a native-sized integer to 32 bits, discarding high bits unchecked.
 */
using System;

internal static class IntPtrExtensions
{
    [HotPath]
    public static int ToInt32(nint value)
    {
        return unchecked((int)(long)value);
    }
}
