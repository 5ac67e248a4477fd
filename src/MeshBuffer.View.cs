/// <summary>The names the terrain view uses for a chunk's mesh buffer.</summary>
internal sealed partial class MeshBuffer
{
    /// <summary>Writes the pending changes to the streams; returns the bytes written (Flush).</summary>
    public long Upload(bool indices, bool vertices) => Flush(indices, vertices);

    /// <summary>Applies pending data updates: 1 when one was applied, 0 when none, -1 on failure (Update).</summary>
    public int Process(bool wait) => Update(wait);

    /// <summary>The vertex slots in use.</summary>
    public int Used => mVertexTable.UsedCount;

    /// <summary>The vertex slots handed out so far, used or free.</summary>
    public int Capacity => mVertexTable.Count;

    /// <summary>The vertex slots the buffer can hand out at most (16 bytes a slot in the table).</summary>
    public int MaxVertices => (int)(mVertexTable.ByteSize / 16);
}
