/// <summary>The channels of the particle mesh, the ring state and the state shared with the render worker.</summary>
internal sealed partial class ParticleBuffer
{
    private Mesh mesh;
    private ThreadLock monitor;
    private double[] times;
    private int capacity;
    private double elapsed;
    private double stepDuration;
    private int stepCount;
    private bool segmentReady;
    private int segmentSteps;
    private int firstSequence;
    private int activeCount;
    private int headSlot;
    /// <summary>The effect chain that initializes new particles and advances live ones.</summary>
    private IVectorMath writer;
    /// <summary>The worker that steps the particles in the background.</summary>
    private RenderWorker generator;

    public static VertexAttribute AccelerationChannel => accelerationAttribute;
    public static VertexAttribute AgeChannel => ageAttribute;
    public static VertexAttribute AlphaChannel => intensityAttribute;
    public static VertexAttribute AngularVelocityChannel => velocityAngularAttribute;
    public static VertexAttribute ColorChannel => colorAttribute;
    public static VertexAttribute FadeChannel => scaleAttribute;
    public static VertexAttribute GroupChannel => geometryIdAttribute;
    public static VertexAttribute RotationChannel => orientationAttribute;
    public static VertexAttribute SizeChannel => sizeAttribute;
    public static VertexAttribute VelocityChannel => velocityLinearAttribute;

    /// <summary>The lock the render worker and the emitting thread share.</summary>
    public ThreadLock SyncLock => monitor;

    /// <summary>The slot the emitter writes next and the count of its reset generation; the worker copies both to the synced values.</summary>
    public int Head;
    public int Generation;
    public int SyncedHead;
    public int SyncedGeneration;

    /// <summary>Frames the worker has stepped, and the frame count it steps up to before it idles.</summary>
    public int ProcessedFrames;
    public int TargetFrames;

    public bool IsIdle;

    /// <summary>The particles the worker updates per step: every active one.</summary>
    public int PendingCount => activeCount;

    /// <summary>
    /// A ring of <paramref name="capacity"/> particles, stepped <paramref name="stepDuration"/> at a time by the
    /// effect chain <paramref name="writer"/>. The buffer owns the position and age channels; the effects add theirs.
    /// </summary>
    public ParticleBuffer(int capacity, double stepDuration, IVectorMath writer)
    {
        this.capacity = capacity;
        this.stepDuration = stepDuration;
        this.writer = writer;
        mesh = new Mesh(capacity);
        mesh.Require(VertexAttribute.Position);
        mesh.Require(ageAttribute);
        times = new double[capacity << 1];
        monitor = new ThreadLock();
        writer.SetTimeStep((float)stepDuration);
        writer.Bind(mesh);
    }
}
