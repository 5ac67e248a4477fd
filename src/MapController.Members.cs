internal sealed partial class MapController
{
    private ResourceTracker pageRegistry;

    private DatasetFileCache surface;

    /// <summary>The nodes, sorted ascending by priority.</summary>
    private ArrayList<ISceneNode> layers;

    /// <summary>Held while the update loop walks the layers; removals are queued meanwhile.</summary>
    private ThreadLock layerLock;

    /// <summary>The nodes whose removal waits for the update loop to release the layer lock.</summary>
    private Deque<ISceneNode> pendingSaves;

    private ArrayList<MapBehavior> behaviors;

    private ThreadLock behaviorLock;

    private TerrainTile scene;

    private VisualCache renderCache;

    private RenderBatch overlay;

    private IPointEvaluator input;

    private FeatureSampler clock;

    private IDrawSession drawSession;

    private IDictionaryBase<string, int> indexByName;

    private IDictionaryBase<string, int> indexByKey;

    /// <summary>The time advanced by update steps so far.</summary>
    private double elapsedTime;

    private int updateCount;

    private int updateLimit;

    /// <summary>Whether the last update step reported a change.</summary>
    private bool wasChanged;

    /// <summary>
    /// A controller over the tile <paramref name="scene"/>; the other parts are handed in as they are (surface
    /// and overlay may be null). It starts with no layers and no behaviours.
    /// </summary>
    public MapController(TerrainTile scene, DatasetFileCache surface, ResourceTracker pageRegistry, RenderBatch overlay, FeatureSampler clock, IPointEvaluator input, IDrawSession drawSession)
    {
        this.scene = scene;
        this.surface = surface;
        this.pageRegistry = pageRegistry;
        this.overlay = overlay;
        this.clock = clock;
        this.input = input;
        this.drawSession = drawSession;
        layers = new ArrayList<ISceneNode>(12);
        layerLock = new ThreadLock();
        pendingSaves = new Deque<ISceneNode>(12);
        behaviors = new ArrayList<MapBehavior>(12);
        behaviorLock = new ThreadLock();
        indexByName = new ConfigHashMap<string, int>(12);
        indexByKey = new ConfigHashMap<string, int>(12);
    }

    DatasetFileCache IDocumentSession.Callback => Surface;

    IReadOnlyArray<ISceneNode> IDocumentSession.Children => Layers;

    GeocentricTransform IDocumentSession.Frame => Compositor;

    RenderBatch IDocumentSession.Metrics => Overlay;

    VerticalRange IDocumentSession.Layer => Camera;

    IMathModel IDocumentSession.Model => Projection;

    ILayerCanvas IDocumentSession.Canvas => Viewport;

    IPointEvaluator IDocumentSession.Evaluator => Input;

    RenderBatch IDocumentSession.Stats => Renderer;

    ICalculator IDocumentSession.Palette => Clock;

    long IDocumentSession.Revision
    {
        get => ElapsedTicks;
        set => ElapsedTicks = value;
    }

    Affine3d IDocumentSession.Transform(GeoPosition position, Vector3 offset) => GetFrame(position, offset);

    double ISampler.DistanceTo(Vector3 point, double limit, long stamp) => HitDistance(point, limit, stamp);
}
