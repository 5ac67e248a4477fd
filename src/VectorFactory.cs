using System;
using System.Collections.Generic;

/// <summary>Makes geometry vectors; <see cref="Default"/> is the empty one.</summary>
internal static class VectorFactory
{
    /// <summary>A vector with no parts: adding to it gives the other vector's parts.</summary>
    public static readonly IVector Default = new VectorSet(new IVector[0]);
}

/// <summary>
/// An immutable combination of geometry vectors: Add and Remove return new sets, and the other
/// calls go to every part in order.
/// </summary>
internal sealed class VectorSet : IVector
{
    private readonly IVector[] parts;

    internal VectorSet(IVector[] parts)
    {
        this.parts = parts;
    }

    /// <summary>The parts of a vector: a set's own parts, or the vector itself.</summary>
    private static IVector[] PartsOf(IVector vector)
    {
        VectorSet set = vector as VectorSet;
        return set != null ? set.parts : new IVector[] { vector };
    }

    public IVector Add(IVector other)
    {
        List<IVector> result = new List<IVector>(parts);
        foreach (IVector part in PartsOf(other))
        {
            if (Array.IndexOf(parts, part) < 0)
            {
                result.Add(part);
            }
        }
        return result.Count == 1 ? result[0] : new VectorSet(result.ToArray());
    }

    public bool Contains(IVector other)
    {
        foreach (IVector part in PartsOf(other))
        {
            if (Array.IndexOf(parts, part) < 0)
            {
                return false;
            }
        }
        return true;
    }

    public IVector Remove(IVector other)
    {
        IVector[] removed = PartsOf(other);
        List<IVector> result = new List<IVector>();
        foreach (IVector part in parts)
        {
            if (Array.IndexOf(removed, part) < 0)
            {
                result.Add(part);
            }
        }
        return result.Count == 1 ? result[0] : new VectorSet(result.ToArray());
    }

    /// <summary>True when some part took the value.</summary>
    public bool TrySet(int x, int y, int z, double value)
    {
        bool set = false;
        foreach (IVector part in parts)
        {
            set |= part.TrySet(x, y, z, value);
        }
        return set;
    }

    public void Normalize()
    {
        foreach (IVector part in parts)
        {
            part.Normalize();
        }
    }

    public void Update()
    {
        foreach (IVector part in parts)
        {
            part.Update();
        }
    }

    public void Visit(Mesh mesh)
    {
        foreach (IVector part in parts)
        {
            part.Visit(mesh);
        }
    }
}
