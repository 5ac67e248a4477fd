internal sealed partial class TerrainChunk
{
    /// <summary>
    /// A texture source of the chunk: the tile size it is scaled to and the range it is
    /// reprojected over.
    /// </summary>
    internal struct SourceEntry
    {
        public int Level;

        public Interval Projection;
    }

    private ExportFlags renderer;

    private MeshBuffer buffer;

    internal PyramidCache textureCache;

    internal ArrayList<ChunkResources> instances;

    internal SourceEntry[] sources;

    /// <summary>The layers of every tile on this chunk; tiles add and remove theirs.</summary>
    internal ArrayList<TerrainLayer2> layers;

    private float[] heights;

    private Bounds3[] extents;

    private int[] lodLevels;

    /// <summary>Same as <see cref="Renderer"/>.</summary>
    public ExportFlags Flags
    {
        get
        {
            return renderer;
        }
    }

    /// <summary>Writes the mesh buffer's pending changes to its index and vertex streams.</summary>
    public void Flush()
    {
        buffer.Flush();
    }
}
