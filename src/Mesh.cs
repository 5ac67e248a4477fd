using System;
using System.Collections.Generic;

/// <summary>
/// Vertex data stored per attribute: one array per attribute holding VertexCount * Components values.
/// </summary>
internal sealed partial class Mesh
{
    private readonly Dictionary<VertexAttribute, Array> arrays = new Dictionary<VertexAttribute, Array>();
    private readonly int vertexCount;

    public Mesh(int vertexCount)
    {
        this.vertexCount = vertexCount;
    }

    public int VertexCount
    {
        get { return vertexCount; }
    }

    public float[] GetFloats(VertexAttribute attribute)
    {
        return (float[])GetArray(attribute);
    }

    public double[] GetDoubles(VertexAttribute attribute)
    {
        return (double[])GetArray(attribute);
    }

    private Array GetArray(VertexAttribute attribute)
    {
        Array array;
        if (!arrays.TryGetValue(attribute, out array))
        {
            throw new ArgumentException("The mesh has no attribute " + attribute.Name + ".", "attribute");
        }
        return array;
    }
}
