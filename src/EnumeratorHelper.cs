using System.Collections.Generic;

internal static class EnumeratorHelper
{
    /// <summary>Advances the enumerator; false once it is past the last item.</summary>
    public static bool MoveNext<T>(IEnumerator<T> items)
    {
        return items.MoveNext();
    }
}
