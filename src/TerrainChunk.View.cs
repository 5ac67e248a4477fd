/// <summary>The members of a chunk the terrain view reads.</summary>
internal sealed partial class TerrainChunk
{
    /// <summary>The mesh buffer whose streams are uploaded every frame.</summary>
    public MeshBuffer Cache => buffer;

    /// <summary>The mesh buffer that applies the streamed data updates.</summary>
    public MeshBuffer Streamer => buffer;

    /// <summary>The attachments planted on the chunk.</summary>
    public ChunkAttachments Attachments { get; } = new ChunkAttachments();
}
