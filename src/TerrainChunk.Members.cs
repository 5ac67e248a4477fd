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

    /// <summary>
    /// A chunk whose tiles share the given mesh buffer, drawn with the given renderer flags; the
    /// chunk owns the buffer. It starts with no instances and no layers.
    /// </summary>
    public TerrainChunk(MeshBuffer buffer, ExportFlags renderer)
    {
        this.buffer = buffer;
        this.renderer = renderer;
        this.batch = new RenderBatch();
        this.instances = new ArrayList<ChunkResources>(4);
        this.layers = new ArrayList<TerrainLayer2>(12);
    }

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
