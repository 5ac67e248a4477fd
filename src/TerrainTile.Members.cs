internal sealed partial class TerrainTile
{
    private TerrainChunk chunk;

    private MinDistanceQuery heightmap;

    private GeocentricTransform physics;

    private IPlaybackSource bounds;

    private RayIntersector occluder;

    private HorizonTracker decals;

    private TileSearchBase search;

    private int searchVersion;

    /// <summary>The layers, sorted lazily by <see cref="SortLayers"/>.</summary>
    private ArrayList<TerrainLayer2> layers;

    private bool layersDirty;

    /// <summary>The sort orders of all layers together; blending stops once they are covered.</summary>
    private int fullLayerMask;

    private TerrainLayer2 activeLayer;

    private PathCollection<TerrainObject> objects;

    private ObjectIndex<TerrainObject> objectIndex;

    private PathCollection<TerrainPrimitive> primitives;

    private ObjectIndex<TerrainPrimitive> primitiveIndex;

    /// <summary>Moves on every real add or remove of a primitive.</summary>
    private int primitiveVersion;

    private PathCollection<TerrainAttachment> attachments;

    private ObjectIndex<TerrainAttachment> attachmentIndex;

    private IGridBuffer materialBuffer;

    private IGridBuffer shadowBuffer;

    /// <summary>
    /// A tile on the chunk whose ground is the given mesh; the tile owns both. Its horizon tracker
    /// and occluder attach to the ground. It starts with one layer, made here since
    /// <see cref="CreateLayer"/> never reaches the layer alpha marker -1000: its active layer, a
    /// color layer with the mask the view reads.
    /// </summary>
    public TerrainTile(TerrainChunk chunk, IPlaybackSource bounds)
    {
        this.chunk = chunk;
        this.bounds = bounds;
        layers = new ArrayList<TerrainLayer2>(12);
        objects = new PathCollection<TerrainObject>(12);
        primitives = new PathCollection<TerrainPrimitive>(12);
        attachments = new PathCollection<TerrainAttachment>(12);

        decals = new HorizonTracker();
        occluder = new RayIntersector();
        AttachExtensions.TryAttach(decals, bounds);
        AttachExtensions.TryAttach(occluder, bounds);

        activeLayer = new TerrainLayer2(this, -1000f, TerrainLayerKind.Color);
        layers.Add(activeLayer);
        chunk.layers.Add(activeLayer);
    }

    public IReadOnlyList<TerrainPrimitive> Primitives
    {
        get
        {
            return primitives;
        }
    }

    /// <summary>The primitive version: changes whenever a primitive is added or removed.</summary>
    public int ChangeStamp
    {
        get
        {
            return primitiveVersion;
        }
    }

    /// <summary>The view time the tile's data has been brought up to.</summary>
    public double UpdatedTime { get; set; }

    /// <summary>The view time the tile's data is asked to reach.</summary>
    public double RequestedTime { get; set; }

    /// <summary>Whether the last streaming step changed the tile's data.</summary>
    public bool HasUpdates { get; set; }
}
