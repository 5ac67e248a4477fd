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

    /// <summary>The attribute's values, or null when the mesh lacks it (particle effects and samplers treat absent channels as optional).</summary>
    private Array GetArray(VertexAttribute attribute)
    {
        Array array;
        arrays.TryGetValue(attribute, out array);
        return array;
    }
}
