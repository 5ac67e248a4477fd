/*
 * Resource key for a shape loaded from a FilePath. Two keys are equal when their paths are equal,
 * and the hash is computed once in the constructor from the path so that lookups reuse it.
 */
using System;

internal sealed class ShapeKey : IComparableKey, IEquatable<IComparableKey>
{
    private readonly int hash;
    private readonly FilePath path;

    public IGridCell Create(RenderContext context)
    {
        return context.LoadShape(this.path);
    }

    public bool Equals(IComparableKey other)
    {
        if (!(other is ShapeKey key))
        {
            return false;
        }
        return this.path.Equals(key.path);
    }

    public override bool Equals(object obj)
    {
        // Routes object equality through the typed overload, so both Equals methods agree.
        return this.Equals(obj as IComparableKey);
    }

    public override int GetHashCode()
    {
        return this.hash;
    }

    internal ShapeKey(FilePath path)
    {
        this.path = path;
        int code = HashCodeCombiner.CombineObject(path, 0);
        this.hash = code;
    }
}
