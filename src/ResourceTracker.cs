/*
 * Tracks shapes by reference, pairing each shape with the token returned when it was stored in the
 * item cache. Register ignores a shape already tracked. Unregister drops the pair and touches the
 * cache with that pair's token.
 */
using System.Diagnostics.CodeAnalysis;

internal sealed partial class ResourceTracker : DisposableBase
{
    public void Register(Shape shape)
    {
        if (Find(shape, false) != null)
        {
            return;
        }

        entries.Add(new EndpointPair(shape, ((IItemCache<Shape>)cache).Store(shape, false)));
    }

    public void Unregister(Shape shape)
    {
        EndpointPair entry;
        if ((entry = Find(shape, true)) == null)
        {
            return;
        }

        cache.Touch(entry.Second);
    }

    protected override void ReleaseResources()
    {
        if (cache != null)
        {
            cache.Dispose();
            cache = null;
        }

        entries = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Linear scan comparing references; with remove set, a match is also taken out of entries.
    /// Returns null when the shape is absent.
    /// </summary>
    private EndpointPair Find(Shape shape, bool remove)
    {
        for (int i = 0; i < entries.Length; i++)
        {
            EndpointPair entry = entries.GetAt(i);
            if ((object)entry.First == (object)shape)
            {
                if (remove)
                {
                    entries.RemoveAt(i);
                }

                return entry;
            }
        }

        return null;
    }
}
