using System;

internal sealed partial class Mesh
{
    /// <summary>The storage of an attribute; the mesh must have it.</summary>
    public IPatch GetAttribute(VertexAttribute attribute)
    {
        IPatch patch = FindAttribute(attribute);
        if (patch == null)
        {
            throw new ArgumentException("The mesh has no attribute " + attribute.Name + ".", "attribute");
        }
        return patch;
    }

    public IPatch GetChannel(VertexAttribute attribute) => GetAttribute(attribute);

    /// <summary>The storage of an attribute, or null when the mesh has none.</summary>
    public IPatch FindAttribute(VertexAttribute attribute)
    {
        IPatch patch;
        return patches.TryGetValue(attribute, out patch) ? patch : null;
    }

    public IPatch FindChannel(VertexAttribute attribute) => FindAttribute(attribute);

    public float[] GetFloatArray(VertexAttribute attribute) => GetFloats(attribute);

    public long[] GetLongs(VertexAttribute attribute) => (long[])GetArray(attribute);

    /// <summary>The values of an attribute, or null when the mesh has none.</summary>
    public float[] TryGetFloats(VertexAttribute attribute) => TryGetArray(attribute) as float[];

    public int[] TryGetInts(VertexAttribute attribute) => TryGetArray(attribute) as int[];

    public long[] TryGetLongs(VertexAttribute attribute) => TryGetArray(attribute) as long[];

    private Array TryGetArray(VertexAttribute attribute)
    {
        Array array;
        return arrays.TryGetValue(attribute, out array) ? array : null;
    }
}
