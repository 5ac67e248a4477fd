using System;

internal sealed partial class TerrainView
{
    public static readonly LogChannel Log = LogFactory.GetChannel(typeof(TerrainView).FullName);

    // The measurement names are not in the code; the placeholders stand for them. Option01 groups
    // all measurements and Option02 the timings below it.
    public static readonly Dimension Option01 = new Dimension(nameof(Option01), Unit.Unknown);
    public static readonly Dimension Option02 = new Dimension(nameof(Option02), Unit.Millisecond, 1, Option01);
    public static readonly Dimension Option03 = new Dimension(nameof(Option03), Unit.Millisecond, 1, Option02);
    public static readonly Dimension Option04 = new Dimension(nameof(Option04), Unit.Millisecond, 1, Option02);
    public static readonly Dimension Option05 = new Dimension(nameof(Option05), Unit.Millisecond, 1, Option02);
    public static readonly Dimension Option06 = new Dimension(nameof(Option06), Unit.Millisecond, 1, Option02);
    public static readonly Dimension Option07 = new Dimension(nameof(Option07), Unit.Millisecond, 1, Option02);
    public static readonly Dimension Option08 = new Dimension(nameof(Option08), Unit.Millisecond, 1, Option02);
    public static readonly Dimension Option09 = new Dimension(nameof(Option09), Unit.Millisecond, 1, Option02);
    public static readonly Dimension Option10 = new Dimension(nameof(Option10), Unit.Millisecond, 1, Option02);
    public static readonly Dimension Option11 = new Dimension(nameof(Option11), Unit.Millisecond, 1, Option02);
    public static readonly Dimension Option12 = new Dimension(nameof(Option12), Unit.Millisecond, 1, Option02);
    public static readonly Dimension Option13 = new Dimension(nameof(Option13), Unit.Millisecond, 1, Option02);
    public static readonly Dimension Option14 = new Dimension(nameof(Option14), Unit.Percent, 0, Option01);
    public static readonly Dimension Option15 = new Dimension(nameof(Option15), Unit.Percent, 0, Option01);
    public static readonly Dimension Option16 = new Dimension(nameof(Option16), Unit.Percent, 0, Option01);
    public static readonly Dimension Option17 = new Dimension(nameof(Option17), Unit.Unitless, 0, Option01);
    public static readonly Dimension Option18 = new Dimension(nameof(Option18), Unit.Megabit, 0, Option01);
    public static readonly Dimension Option19 = new Dimension(nameof(Option19), Unit.Unitless, 0, Option01);
    public static readonly Dimension Option20 = new Dimension(nameof(Option20), Unit.Unitless, 0, Option01);
    public static readonly Dimension Option21 = new Dimension(nameof(Option21), Unit.Log10, 0, Option01);
    public static readonly Dimension Option22 = new Dimension(nameof(Option22), Unit.Unitless, 0, Option01);
    public static readonly Dimension Option23 = new Dimension(nameof(Option23), Unit.Unitless, 0, Option01);

    private static readonly LogChannel logger = Log;

    private static readonly Dimension prepareTimeStat      = Option03;
    private static readonly Dimension objectUpdateTimeStat = Option04;
    private static readonly Dimension shadowTimeStat       = Option05;
    private static readonly Dimension terrainTimeStat      = Option06;
    private static readonly Dimension objectTimeStat       = Option07;
    private static readonly Dimension shadowSetupTimeStat  = Option08;
    private static readonly Dimension lodTimeStat          = Option09;
    private static readonly Dimension cullTimeStat         = Option10;
    private static readonly Dimension updateTimeStat       = Option11;
    private static readonly Dimension dispatchTimeStat     = Option12;
    private static readonly Dimension hazeStat             = Option13;
    private static readonly Dimension treeUsageStat        = Option14;
    private static readonly Dimension cacheUsageStat       = Option15;
    private static readonly Dimension chunkUsageStat       = Option16;
    private static readonly Dimension radiusStat           = Option17;
    private static readonly Dimension bandwidthStat        = Option18;
    private static readonly Dimension densityStat          = Option19;
    private static readonly Dimension scatteringStat       = Option20;
    private static readonly Dimension turbidityStat        = Option21;
    private static readonly Dimension exposureStat         = Option22;
    private static readonly Dimension sunIntensityStat     = Option23;

    /// <summary>
    /// One outline color per shadow cascade, nearest first.
    /// </summary>
    private static readonly long[] cascadeColors =
    {
        PackedColor.FromFloats(1f, 0f, 0f, 1f),
        PackedColor.FromFloats(0f, 1f, 0f, 1f),
        PackedColor.FromFloats(0f, 0f, 1f, 1f),
    };

    private Rect viewRect;
    private Edge2 lodLevel;
    private Edge2 maxLodLevel;
    private Edge2 minLodLevel;
    private int qualityLevel;
    private long passMask;
    private int primitiveStamp;
    private TerrainViewFlags layoutFlags;

    private TerrainTile tile;
    private IRenderContext renderer;
    private ISkySource terrainData;
    private IAudioSource statsTarget;

    private IStreamSource effect;
    private TerrainTechnique technique;
    private IRenderGroup binding;
    private IRenderGroup uploadBinding;
    private VertexArray vertexArray;
    private IndexBuffer indexBuffer;
    private ChunkUploader uploader;
    private ChunkResources chunkResources;
    private BackgroundRenderer backgroundRenderer;
    private EnvironmentMapRenderer environmentMap;
    private MarchingTetrahedra boundsMesh;

    private CameraState2 camera;
    private ViewFrame viewCamera;
    private CameraSettings cameraSettings;
    private ColorSettings colorSettings;
    private SkySettings skySettings;
    private SkyViewport skyViewport;
    private ViewFrustum viewState;
    private ViewFrustum previousView;
    private MeshMarks frustumCuller;
    private TileGeometry tileGeometry;

    private ObjectCuller objectCuller;
    private ObjectCuller objectSearch;
    private ObjectCuller attachmentSearch;
    private DistanceLimiter distanceLimiter;
    private GeometryCache primitiveBatch;
    private LayerFilter layerFilter;
    private CascadedShadowMap shadowCascades;
    private SectorPlanter attachmentQuery;
    private VisitorAction shadowVisitor;

    private IndexedPredicate<RegionPatch> surfaceBinding;
    private IndexedPredicate<CellEntry> primitiveBinding;
    private IndexedPredicate<RegionPatch> imageryBinding;

    private Triangulator2 tileSearch;
    private IndexBuffer2 indexGenerator;
    private ArrayList<int> indexList;

    private ConfigHashMap<TerrainLayer2, DrawCommand> layerNodes;
    private DrawCommand[] layerNodeArray;
    private IntHashTable usedNodes;

    private IComparableKey displacementTexture;
    private IComparableKey displacementNormalTexture;
    private float displacementMin;
    private float displacementMax;

    private DoubleVector4 lightDirection;
    private bool shadowsEnabled;
    private double shadowDistance;
    private double shadowFalloff;
    private double shadowScale;
    private double shadowRange;
    private double shadowNear;

    private bool highQuality;
    private bool useUploader;
    private bool indicesDirty;
    private bool gpuIndices;
    private bool cpuIndices;
    private bool decalsDirty;

    private double currentTime;
    private float transferTime;
    private long transferredBytes;
    private int cameraRevision;
    private int boundsVersion;

    /// <summary>A view of the tile; its shadow map has cascades of the given resolution blending over the given overlap.</summary>
    public TerrainView(TerrainTile tile, IRenderContext renderer, int shadowResolution, double shadowOverlap)
    {
        this.tile     = tile;
        this.renderer = renderer;

        this.lodLevel     = Edge2.High;
        this.qualityLevel = 1;
        this.passMask     = -1L;
        this.layoutFlags  = TerrainViewFlags.Objects | TerrainViewFlags.Attachments | TerrainViewFlags.Primitives;
        this.primitiveStamp = tile.ChangeStamp - 1;

        this.camera         = new CameraState2();
        this.viewCamera     = new ViewFrame();
        this.cameraSettings = new CameraSettings();
        this.colorSettings  = new ColorSettings();
        this.skySettings    = new SkySettings();
        this.skyViewport    = new SkyViewport();
        this.viewState      = new ViewFrustum();
        this.frustumCuller  = new MeshMarks();
        this.tileGeometry   = new TileGeometry();

        this.objectCuller     = new ObjectCuller();
        this.objectSearch     = new ObjectCuller();
        this.attachmentSearch = new ObjectCuller();
        this.distanceLimiter  = new DistanceLimiter();
        this.primitiveBatch   = new GeometryCache();
        this.shadowCascades   = new CascadedShadowMap(shadowResolution, shadowOverlap);
        this.tileSearch       = new Triangulator2();
        this.indexGenerator   = new IndexBuffer2();
        this.layerNodes       = new ConfigHashMap<TerrainLayer2, DrawCommand>(16);
        this.usedNodes        = new IntHashTable(256);

        this.primitiveBatch.Projection     = this.viewCamera;
        this.primitiveBatch.DistanceMetric = this.cameraSettings;
        this.shadowCascades.Target         = this.viewCamera;
        this.shadowCascades.ProjectionInfo = this.cameraSettings;

        this.layerFilter = new LayerFilter();
        this.shadowVisitor = this.VisitShadowCaster;

        IDataSource source = tile.Bounds;

        this.objectCuller.TryAttach(source);
        this.primitiveBatch.TryAttach(source);
        this.distanceLimiter.TryAttach(source);
        this.objectSearch.TryAttach(source);
        this.attachmentSearch.TryAttach(source);
        this.shadowCascades.TryAttach(source);
        // The tile search reads the mesh tree and version of the tile's ground (Result, IsCurrent).
        this.tileSearch.TryAttach(source);

        if(tile.AttachmentCount > 0)
        {
            this.attachmentQuery = new SectorPlanter();
            this.attachmentQuery.TryAttach(source);
        }
    }

    /// <summary>Whether the terrain and its objects cast shadows.</summary>
    public bool ShadowsEnabled
    {
        get { return this.shadowsEnabled; }
        set { this.shadowsEnabled = value; }
    }

    /// <summary>How far the shadow cascades reach; 0 or less takes half the ground's radius instead.</summary>
    public double ShadowDistance
    {
        set { this.shadowDistance = value; }
    }

    /// <summary>The distance at which the light stands overhead; the light sinks as the shadow distance falls below it.</summary>
    public double ShadowFalloff
    {
        set { this.shadowFalloff = value; }
    }

    /// <summary>Without a shadow distance, the light's elevation is atan of this over six ground radii.</summary>
    public double ShadowScale
    {
        set { this.shadowScale = value; }
    }

    /// <summary>A positive value replaces the range the lighting reaches.</summary>
    public double ShadowRange
    {
        set { this.shadowRange = value; }
    }

    /// <summary>Where the shadow cascades start.</summary>
    public double ShadowNear
    {
        set { this.shadowNear = value; }
    }

    /// <summary>The least and greatest displacement of the terrain's surface.</summary>
    public Vector2f DisplacementRange
    {
        set
        {
            this.displacementMin = value.X;
            this.displacementMax = value.Y;
        }
    }

    Edge2 IStatePair.Current
    {
        get
        {
            return this.lodLevel;
        }
        set
        {
            this.lodLevel = value;
        }
    }

    Edge2 IStatePair.Previous
    {
        get
        {
            return this.maxLodLevel;
        }
    }

    Edge2 IStatePair.Default
    {
        get
        {
            return this.minLodLevel;
        }
    }

    void IRenderEvents.End()
    {
        this.Unload();
    }

    /// <summary>
    /// Adds the bounds of every object or attachment that casts into a shadow cascade.
    /// </summary>
    private void VisitShadowCaster(ICursor cursor, MarchingTetrahedra algorithm)
    {
        if((this.layoutFlags & TerrainViewFlags.Objects) != 0)
        {
            for(int index = 0; index < this.tile.ObjectCount; ++index)
            {
                TerrainObject item = this.tile.GetObject(index);

                if(item.IsVisible(this.passMask, ObjectDrawFlags.ShadowPass))
                {
                    item.AddBounds(algorithm);
                }
            }
        }

        if((this.layoutFlags & TerrainViewFlags.Attachments) != 0 && this.attachmentQuery != null)
        {
            for(int index = 0; index < this.attachmentQuery.Count; ++index)
            {
                this.attachmentQuery.ValueAt(index).ApplyTo(this.attachmentQuery, algorithm);
            }
        }
    }

    /// <summary>
    /// Places the view camera at the current camera and takes its clip planes from the sky viewport;
    /// the view culls with the marks the tile search fills.
    /// </summary>
    private void UpdateView()
    {
        this.camera.WriteToBasis(this.viewCamera);
        this.skyViewport.ApplyState(this.viewCamera.Frustum, false);
        this.viewCamera.Culling = this.frustumCuller;
    }

    /// <summary>
    /// Refines the LOD selectors of every layer node from the dominant layer up.
    /// </summary>
    private void UpdateLod(int dominant)
    {
        for(int index = dominant; index < this.tile.LayerCount; ++index)
        {
            DrawCommand node = this.layerNodes.Lookup(this.tile.GetLayer(index), null);

            if(node != null && node.selectors != null)
            {
                for(int texture = 0; texture < 3; ++texture)
                {
                    node.selectors[texture].ViewSource = this.viewCamera;
                    node.selectors[texture].Filter     = this.cameraSettings;
                    node.selectors[texture].Flush();
                }
            }
        }
    }

    /// <summary>
    /// Submits the planted attachments whose sectors fall within the distance range.
    /// </summary>
    private bool DrawAttachments(ICursor cursor, ICursor frustum, MeshMarks culling, Interval range)
    {
        RenderSurfaceManager surfaces = this.renderer.Surfaces;

        surfaces.Cursor     = cursor;
        surfaces.Limits     = new Range((float)range.Min, (float)MathUtil.Min(range.Max, float.MaxValue));
        surfaces.CheckFlags = CheckFlags.None;
        surfaces.Attributes = null;

        bool drawn = false;

        for(int index = 0; index < this.attachmentQuery.Count; ++index)
        {
            PendingSector sector = this.attachmentQuery.ValueAt(index);

            if(!sector.IsNull)
            {
                surfaces.Submit();
                drawn = true;
            }
        }

        return drawn;
    }
}
