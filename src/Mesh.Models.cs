using System;
using System.Collections.Generic;

internal sealed partial class Mesh : IPatch
{
    private readonly Dictionary<VertexAttribute, IPatch> patches = new Dictionary<VertexAttribute, IPatch>();

    /// <summary>
    /// Adds storage for an attribute (replacing any earlier one): a scalar or vector of the attribute's
    /// format, one element per vertex.
    /// </summary>
    public IPatch AddAttribute(VertexAttribute attribute)
    {
        IPatch patch;
        Array data;
        int n = vertexCount;
        switch (attribute.Format)
        {
            case Format.Double:
            case Format.Float64:
                patch = attribute.Components == 1 ? new DoubleScalar(n) : attribute.Components == 2 ? new DoubleVec2(n) : attribute.Components == 3 ? new DoubleVec3(n) : new DoubleVec4(n);
                data = ((DoubleAttribute)patch).Data;
                break;
            case Format.Single:
            case Format.Float32:
                patch = attribute.Components == 1 ? new FloatScalar(n) : attribute.Components == 2 ? new FloatVec2(n) : attribute.Components == 3 ? new FloatVec3(n) : new FloatVec4(n);
                data = ((FloatAttribute)patch).Data;
                break;
            case Format.Int32:
                patch = attribute.Components == 1 ? new IntScalar(n) : attribute.Components == 2 ? new IntVec2(n) : attribute.Components == 3 ? new IntVec3(n) : new IntVec4(n);
                data = ((IntAttribute)patch).Data;
                break;
            default:
                patch = attribute.Components == 1 ? new LongScalar(n) : attribute.Components == 2 ? new LongVec2(n) : attribute.Components == 3 ? new LongVec3(n) : new LongVec4(n);
                data = ((LongAttribute)patch).Data;
                break;
        }
        patches[attribute] = patch;
        arrays[attribute] = data;
        return patch;
    }

    /// <summary>The number of vertices.</summary>
    public int Count => vertexCount;

    public bool HasAttribute(VertexAttribute attribute)
    {
        return arrays.ContainsKey(attribute);
    }

    /// <summary>The float storage of an attribute, or null when the mesh has none.</summary>
    public FloatAttribute GetFloatAttribute(VertexAttribute attribute)
    {
        IPatch patch;
        return patches.TryGetValue(attribute, out patch) ? patch as FloatAttribute : null;
    }

    /// <summary>The double storage of an attribute, or null when the mesh has none.</summary>
    public DoubleAttribute GetDoubleAttribute(VertexAttribute attribute)
    {
        IPatch patch;
        return patches.TryGetValue(attribute, out patch) ? patch as DoubleAttribute : null;
    }

    /// <summary>The packed colours of an attribute, or null when the mesh has none.</summary>
    public long[] GetColors(VertexAttribute attribute)
    {
        Array array;
        return arrays.TryGetValue(attribute, out array) ? array as long[] : null;
    }

    /// <summary>The attribute as Int32s; packed colours (kept as longs) are narrowed to one Int32 each.</summary>
    public int[] GetInt32s(VertexAttribute attribute)
    {
        Array array = GetArray(attribute);
        long[] longs = array as long[];
        if (longs == null)
            return (int[])array;
        int[] result = new int[longs.Length];
        for (int i = 0; i < longs.Length; i++)
            result[i] = (int)longs[i];
        return result;
    }

    /// <summary>Copies vertex source to vertex target in every attribute.</summary>
    public void Copy(int source, int target)
    {
        foreach (IPatch patch in patches.Values)
        {
            patch.Copy(source, target);
        }
    }

    /// <summary>Copies count vertices of another mesh into this one, for the attributes both hold.</summary>
    public void Copy(int target, IPatch source, int sourceIndex, int count)
    {
        Mesh mesh = (Mesh)source;
        foreach (KeyValuePair<VertexAttribute, IPatch> entry in patches)
        {
            IPatch other;
            if (mesh.patches.TryGetValue(entry.Key, out other))
            {
                entry.Value.Copy(target, other, sourceIndex, count);
            }
        }
    }

    /// <summary>Copies count vertices from sourceIndex on to the target mesh at targetIndex.</summary>
    public void CopyTo(int sourceIndex, IPatch target, int targetIndex, int count)
    {
        target.Copy(targetIndex, this, sourceIndex, count);
    }
}
