using System.Collections.Generic;

internal static partial class ConfigEnumerable<T0>
{
    /// <summary>The sum of the items' revisions; null items add nothing.</summary>
    public static int SumRevisions(IEnumerable<T0> items)
    {
        return Sum(items);
    }

    public static int Total(IEnumerable<T0> items)
    {
        return Sum(items);
    }

    /// <summary>The sum of the array items' revisions (Sum).</summary>
    public static int Count(T0[] items)
    {
        return Sum(items);
    }
}
