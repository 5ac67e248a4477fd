internal sealed partial class FullScreenQuad : ResourceBase, IRunnable, IStartable
{
    /// <summary>
    /// Cache key used with GetOrCreate. All FullScreenQuadFactory instances compare equal, so every
    /// lookup with this key shares one entry.
    /// </summary>
    public static readonly IComparableKey Factory = new FullScreenQuadFactory();

    private readonly PrimitiveRange range;

    private IElementNode device;

    [Borrowed]
    private IRenderGroup group;

    public override ValueKind Usage
    {
        get
        {
            return this.group.Usage;
        }
    }

    public override long ByteSize
    {
        get
        {
            return this.group.ByteSize;
        }
    }

    public FullScreenQuad(IElementNode device)
    {
        try
        {
            this.device = device;
            MeshBuilder builder = new MeshBuilder();
            // Vertex z is 0 when the device reports DepthZeroToOne and -1 otherwise, so all four
            // corners sit at the same depth.
            int depth = device.DepthZeroToOne ? 0 : -1;
            // Corners go in strip order (-1,-1), (1,-1), (-1,1), (1,1). As a four-vertex triangle
            // strip they form triangles 0-1-2 and 1-2-3, which cover the whole -1..1 square.
            builder.AddNormal(-1.0, -1.0, (double)depth).FinishVertex();
            builder.AddNormal(1.0, -1.0, (double)depth).FinishVertex();
            builder.AddNormal(-1.0, 1.0, (double)depth).FinishVertex();
            builder.AddNormal(1.0, 1.0, (double)depth).FinishVertex();
            this.range = PrimitiveRange.TriangleStrip(0, 4);
            this.group = device.CreateGroup(builder.BuildVertexArray(new VertexLayout(Direction2.Normal, ColorIndex.First, 3, Permission.None), device.GridSource), null, null);
        }
        catch (System.Exception)
        {
            // Releases whatever was created before the failure, such as the group, then rethrows
            // the original exception.
            this.Dispose();
            throw;
        }
    }

    public void Start()
    {
    }

    protected override string DebugName
    {
        get
        {
            return "ScreenQuad";
        }
    }

    protected override void ReleaseResources()
    {
        // The group is nulled after disposal so a repeated release skips it. Usage and ByteSize
        // read it, so they need it to be non-null.
        if (this.group != null)
        {
            this.group.Dispose();
            this.group = null;
        }

        this.device = null;
        base.ReleaseResources();
    }
}
