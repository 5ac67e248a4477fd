/*
 * Collects the distinct source vertices needed for interpolation, together with an index list that
 * refers back to them, deduplicating through a hash table keyed by the vertex's face position.
 */
using System;

/// <summary>
/// Reusable buffers for sampling mesh vertices of a scaled heightmap.
/// </summary>
internal sealed class HeightmapMeshBuffers : ChannelBufferCache {
    public readonly ArrayList<Edge> vertices;
    public readonly ArrayList<Int32> indices;
    public readonly LongIntHashTable lookup;

    public void AddVertex(Edge vertex) {
        Int64 key = CubemapMath.VectorToFaceKey(vertex, 1073741824);
        Int32 index;
        // A key seen before reuses its first index, so `indices` may repeat while `vertices` stays
        // unique; `-1` marks an unseen key.
        if ((index = lookup.Get(key, -1)) < 0) {
            lookup.Put(key, index = vertices.Count);
            vertices.Add(vertex);
        }
        indices.Add(index);
    }

    internal HeightmapMeshBuffers() {
        vertices = new ArrayList<Edge>(18432);
        lookup = new LongIntHashTable(18432);
        indices = new ArrayList<Int32>(1536);
    }
}
