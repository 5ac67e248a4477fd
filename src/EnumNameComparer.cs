using System;
using System.Collections.Generic;

/// <summary>Orders enum values by their names (ordinal), so a binder lists them alphabetically.</summary>
internal sealed class EnumNameComparer<T> : IComparer<T> where T : struct, Enum
{
    public int Compare(T x, T y)
    {
        return string.CompareOrdinal(x.ToString(), y.ToString());
    }
}
