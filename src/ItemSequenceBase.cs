using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of the item sequences that can be walked with foreach.
/// </summary>
internal abstract class ItemSequenceBase<T> : IEnumerable<T>
{
    public abstract IEnumerator<T> GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
