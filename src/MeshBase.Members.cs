using System;

internal abstract partial class MeshBase
{
    /// <summary>The channel of the mesh kernel ("Mesh_Base").</summary>
    public static LogChannel Log => logName;

    private bool isEnabled;

    private MeshBuffer context;

    protected IMathModel model;

    private ILayerCanvas canvas;

    private bool isReady;

    private double coverage;

    private double pendingCoverage;

    private int level;

    private LineStyle status;

    private ThreadLock sync;

    private double targetSize;

    private MeshTree buffers;

    private int version;

    protected int changeCount;

    private IVector geometry;

    private IVector pendingGeometry;

    /// <summary>The active vertices of the mesh; RefreshScale steers it towards Resolution.</summary>
    protected int vertexCount;

    private int resolution;

    private TileCoverage dirtyCoverage;

    protected int faceSize;

    private bool isQueued;

    private bool resetPending;

    private bool isDirty;

    private bool isInitialized;

    /// <summary>Five entries per cube face: the face's root nodes.</summary>
    protected int[] faceRoots;

    private object snapshot;

    private RollingAverage qualityFilter;

    /// <summary>One flag per tile of 256 samples.</summary>
    private bool[] dirtyTiles;

    private int dirtyTileCount;

    private int sampleCount;

    private long nextUpdateTime;

    protected int testedCount;

    protected int failedCount;

    protected int skippedCount;

    protected int maxDepth;

    protected double scale;

    protected double scaleSquared;

    private readonly int[] attributes = new int[30];

    private readonly int[] appliedAttributes = new int[30];

    private int appliedType;

    private LineStyle appliedStyle;

    private bool hasAttributes;

    private int bufferIndex = -1;

    private int queueIndex = -1;

    private int pendingCount;

    private int updateCount;

    private int refCount;

    private bool removed;

    private bool detached;

    private bool diverged;

    private bool forceRefresh;

    protected MeshBase()
    {
        this.sync = new ThreadLock();
        this.qualityFilter = new RollingAverage();
        // Faces the base mesh has no root for keep -1, in the applied copy as well.
        this.faceRoots = new int[30];
        ArrayUtil.Fill(this.faceRoots, -1, -1);
        ArrayUtil.Fill(this.appliedAttributes, -1, -1);
    }

    /// <summary>
    /// Binds the mesh to the buffer that holds its slots, the canvas it samples and the model that
    /// places the samples; until released, the mesh hears the canvas' region changes.
    /// </summary>
    protected void Bind(MeshBuffer context, ILayerCanvas canvas, IMathModel model)
    {
        this.context = context;
        this.canvas = canvas;
        this.model = model;
        // The face edge in samples: 2^30 cube units shifted down to the canvas.
        this.faceSize = 1 << (30 - LayerSet.ToShift(canvas.Count));
        // One flag per 256 vertex slots (MarkTileDirty).
        this.dirtyTiles = new bool[(context.FaceCapacity + 255) >> 8];
        canvas.Changes.Add(this);
        // The renderers walk the applied tree: the buffer's streamed links under the applied face table.
        this.buffers = context.CreateTree(this.appliedAttributes);
    }

    /// <summary>Builds the base mesh; false when it can't be built yet.</summary>
    internal abstract bool TryInitialize();

    /// <summary>Runs the pending edge work; false when there was none.</summary>
    internal abstract bool ProcessPending();

    /// <summary>Refines the mesh down to the given depth.</summary>
    protected abstract void ApplyConstraints(int depth);

    /// <summary>Marks a changed region of a cube face for refinement.</summary>
    public abstract bool Add(CubemapRect region);

    /// <summary>The lock that guards the mesh state; shared with the refinement worker.</summary>
    public ThreadLock Lock
    {
        get { return this.sync; }
    }

    public ILayerCanvas Canvas
    {
        get { return this.canvas; }
    }

    /// <summary>The percent last applied by the buffer; the same value Level reports.</summary>
    public int Quality
    {
        get { return this.level; }
    }

    /// <summary>The buffer-side percent; applying it publishes it as Level.</summary>
    public int AppliedType
    {
        get { return this.appliedType; }
        set
        {
            this.appliedType = value;
            this.level = value;
        }
    }

    public LineStyle AppliedStyle
    {
        get { return this.appliedStyle; }
        set
        {
            this.appliedStyle = value;
            this.status = value;
        }
    }

    /// <summary>The 30 attribute words queued with a vertex snapshot.</summary>
    public int[] Attributes
    {
        get { return this.attributes; }
    }

    public int[] AppliedAttributes
    {
        get { return this.appliedAttributes; }
    }

    public bool HasAttributes
    {
        get { return this.hasAttributes; }
        set { this.hasAttributes = value; }
    }

    /// <summary>The slot in the buffer's node array; -1 when not in the buffer.</summary>
    public int BufferIndex
    {
        get { return this.bufferIndex; }
        set { this.bufferIndex = value; }
    }

    /// <summary>The refinement queue position; -1 once the mesh left the queue.</summary>
    public int QueueIndex
    {
        get { return this.queueIndex; }
        set { this.queueIndex = value; }
    }

    public int PendingCount
    {
        get { return this.pendingCount; }
        set { this.pendingCount = value; }
    }

    public int UpdateCount
    {
        get { return this.updateCount; }
        set { this.updateCount = value; }
    }

    public int RefCount
    {
        get { return this.refCount; }
        set { this.refCount = value; }
    }

    public bool Removed
    {
        get { return this.removed; }
        set { this.removed = value; }
    }

    public bool Detached
    {
        get { return this.detached; }
        set
        {
            this.detached = value;
            this.removed |= value;
        }
    }

    public bool Diverged
    {
        get { return this.diverged; }
        set { this.diverged = value; }
    }

    public bool ForceRefresh
    {
        get { return this.forceRefresh; }
        set { this.forceRefresh = value; }
    }

    /// <summary>The time, in microseconds, of the next quality pass.</summary>
    public long DueTime
    {
        get { return this.nextUpdateTime; }
    }

    /// <summary>Releases a mesh that left the buffer and is no longer referenced.</summary>
    public void Discard()
    {
        this.Dispose();
    }

    IMathModel IDataSource.Model
    {
        get { return this.Bounds; }
    }

    ILayerCanvas IDataSource.Layout
    {
        get { return this.Surface; }
    }

    bool IDataSource.IsReady
    {
        get { return this.IsReady; }
    }

    IContext IDataSource.Settings
    {
        get { return this.Settings; }
    }

    MeshTree IDataSource.Renderer
    {
        get { return this.Buffers; }
    }

    Triangulator3 IDataSource.Palette
    {
        get { return this.Pool; }
    }

    Mesh IDataSource.Cache
    {
        get { return this.Materials; }
    }

    bool IPlaybackSource.IsPlaying
    {
        get { return this.IsEnabled; }
        set { this.IsEnabled = value; }
    }

    double IPlaybackSource.Duration
    {
        get { return this.Coverage; }
    }

    int IPlaybackSource.FrameCount
    {
        get { return this.Level; }
    }

    double IPlaybackSource.Speed
    {
        get { return this.TargetSize; }
        set { this.TargetSize = value; }
    }

    LineStyle IPlaybackSource.Mode
    {
        get { return this.Status; }
    }

    IVector IPlaybackSource.Options
    {
        get { return this.Geometry; }
        set { this.Geometry = value; }
    }

    int IPlaybackSource.Priority
    {
        get { return this.VertexCount; }
    }

    int IPlaybackSource.Repeat
    {
        get { return this.Resolution; }
        set { this.Resolution = value; }
    }

    void IPlaybackSource.SetRange(int start, int end, int step, int count, int offset, int skip)
    {
        this.Invalidate(start, end, step, count, offset, skip);
    }
}
