internal sealed partial class GeometryBatch : DisposableBase, CacheObject, IFloatStyle, IThemed
{
    /// <summary>
    /// The layout holds position and color elements; AppendPoint writes three floats and one packed
    /// ABGR int per vertex, in that order.
    /// </summary>
    internal static readonly VertexLayout VertexFormat = VertexLayout.Empty.With(VertexElement.Position).With(VertexElement.Color).With(4);

    /// <summary>
    /// Counts nested Begin calls; only the outermost Begin and End do real work.
    /// </summary>
    private int beginDepth;

    private Rect clipRect;

    private IElementNode device;

    /// <summary>
    /// Vertex count for each recorded command, parallel to commandModes; the entry at commandCount
    /// belongs to the command being filled.
    /// </summary>
    private int[] commandCounts;

    private int commandCount;

    /// <summary>
    /// Zoom shared by all commands recorded since the last flush; FlushCommands applies this single
    /// value to every command it draws.
    /// </summary>
    private float commandZoom;

    private LayoutMode[] commandModes;

    [Borrowed]
    private IRenderGroup group;

    /// <summary>
    /// Write index from which the current command's vertices are also copied into pendingVertices;
    /// ComputeVertexLimit sets it.
    /// </summary>
    private int vertexLimit;

    private ByteBuffer mappedVertices;

    /// <summary>
    /// Vertices already drawn from the buffer; the next flush draws from here, and writtenVertices
    /// is reset to this value.
    /// </summary>
    private int drawnVertices;

    /// <summary>
    /// Write position in the buffer, counted in vertices; reaching 1048576 triggers the wrap-around
    /// in AppendPoint.
    /// </summary>
    private int writtenVertices;

    /// <summary>
    /// Holds two vertices, the most that any primitive type leaves incomplete at the buffer end.
    /// </summary>
    [Borrowed]
    private ByteBuffer pendingVertices;

    private readonly int vertexStride;

    [Borrowed]
    private RenderSession session;

    private float zoom;

    private Vector3 origin;

    private IGridState gridState;

    [Borrowed]
    private FontHandle font;

    private Size2 viewportSize;

    public Rect ClipRect
    {
        set
        {
            this.clipRect = value;
        }
    }

    public Direction3 CurrentMode
    {
        get
        {
            return this.session.Mode;
        }
    }

    public float Zoom
    {
        get
        {
            return this.zoom;
        }
        set
        {
            // With session mode None the range is 1 to 1, so zoom stays fixed at 1 without a
            // scaled renderer. Otherwise any value below 1 becomes 1.
            this.zoom = MathUtil.Clamp(value, 1f, this.CurrentMode == Direction3.None ? 1f : float.MaxValue);
        }
    }

    public RendererTechnique CurrentSettings
    {
        get
        {
            return this.session.Technique;
        }
    }

    public GeometryBatch(IElementNode device)
          : base(false)
    {
        try
        {
            this.device = device;
            this.gridState = device.GridState;
            this.origin = Vector3.Zero;
            this.zoom = 1f;
            this.viewportSize = Size2.Empty;
            this.clipRect = Rect.Create(0, 0, device.Size.Width, device.Size.Height);
            // Prefers a Scaled renderer and falls back to a None-mode renderer if the device
            // returns null.
            this.session = (RenderSession)device.CreateRenderer(new RendererTechnique(Direction3.Scaled));
            if (this.session == null)
            {
                this.session = (RenderSession)device.CreateRenderer(new RendererTechnique(Direction3.None));
            }
            // One dynamic buffer of 1048576 vertices is reused from start to end. The command
            // arrays have the same size, and StartCommand flushes when they fill.
            this.group = device.CreateGroup(device.GridSource.GetView(GeometryBatch.VertexFormat, 1048576, ShapeFlags.Dynamic), null, null);
            this.vertexStride = this.group.Buffer.Layout.Stride;
            this.pendingVertices = ByteBuffer.Allocate(this.vertexStride * 2);
            this.commandModes = new LayoutMode[1048576];
            this.commandCounts = new int[1048576];
        }
        catch (System.Exception)
        {
            this.Dispose();
            throw;
        }
    }

    public void Begin()
    {
        // A nested Begin only raises the depth; viewport, camera origin and buffer lock are set
        // once per outermost pair.
        if (this.beginDepth++ > 0)
        {
            return;
        }
        this.device.SetViewport(this.clipRect);
        this.device.SetScissor(this.clipRect);
        // Vertices are stored relative to this origin, which keeps coordinates small before they
        // are narrowed from double to float.
        this.origin = this.session.Technique.Camera.Origin;
        this.zoom = 1f;
        this.commandZoom = 1f;
        this.viewportSize = this.device.Target.Size;
        this.session.Begin();
        // The NoOverwrite lock lets new vertices be appended after those already drawn.
        this.mappedVertices = ((IGridBuffer)this.group.Buffer).Lock(Anchor.NoOverwrite, -1);
    }

    [MemberTag]
    public void SubmitMesh(MarchingTetrahedra mesh, long faceColor, long edgeColor)
    {
        IReadOnlyArray<Edge> faces;
        IReadOnlyArray<Vector3> vertices = mesh.Vertices;
        faces = mesh.Faces;
        IReadOnlyArray<Size2> edges = mesh.Edges;
        // A transparent color skips that whole command. Faces become a triangle list of three
        // points per face, and edges a line list of two points per edge.
        if (!PackedColor.IsTransparent(faceColor))
        {
            this.StartCommand(LayoutMode.TriangleList);
            for (int index = 0; index < faces.Length; index++)
            {
                Edge face = faces.GetAt(index);
                Vector3 first = vertices.GetAt(face.A);
                Vector3 second = vertices.GetAt(face.B);
                Vector3 third = vertices.GetAt(face.C);
                this.AddPoint(first, faceColor);
                this.AddPoint(second, faceColor);
                this.AddPoint(third, faceColor);
            }

            this.FinishCommand();
        }

        if (!PackedColor.IsTransparent(edgeColor))
        {
            this.StartCommand(LayoutMode.LineList);
            for (int index = 0; index < edges.Length; index++)
            {
                Size2 edge = edges.GetAt(index);
                Vector3 start = vertices.GetAt(edge.Width);
                Vector3 end = vertices.GetAt(edge.Height);
                this.AddPoint(start, edgeColor);
                this.AddPoint(end, edgeColor);
            }

            this.FinishCommand();
        }
    }

    [MemberTag]
    public void StartCommand(LayoutMode mode)
    {
        // Flushes first if the command arrays are full, or if zoom changed while commands are
        // pending, because a flush draws all of them with one zoom.
        if (this.commandCount == 1048576 || this.commandZoom != this.zoom && this.commandCount > 0)
        {
            this.FlushCommands();
        }

        this.commandZoom = this.zoom;
        // The command is recorded at slot commandCount but counted only when FinishCommand
        // increments it. Each StartCommand therefore needs its FinishCommand before the next
        // StartCommand.
        this.commandModes[this.commandCount] = mode;
        this.commandCounts[this.commandCount] = 0;
        // Must run after the mode is stored, because the limit depends on the new command's
        // primitive type.
        this.ComputeVertexLimit();
    }

    [MemberTag]
    public void FinishCommand()
    {
        this.commandCount++;
    }

    [MemberTag]
    public void AddPoint(Vector3 point, long color = -1L)
    {
        this.AppendPoint(point.X, point.Y, point.Z, color);
    }

    [MemberTag]
    public void AppendPoint(double x, double y, double z, long color = -1L)
    {
        // Buffer full: close the current command, draw everything, then reopen the command as
        // command 0 at the start of the buffer with the carried tail. Example: a triangle list
        // begun at 1048571 gets limit 1048574, so vertices 1048574 and 1048575 are kept. The next
        // point arrives here, the two kept vertices are copied to the start, and the new point
        // completes their triangle.
        if (this.writtenVertices == 1048576)
        {
            // Counting the open command lets FlushCommands draw it; its mode is then copied to
            // slot 0 so the continuation keeps it.
            int last = this.commandCount++;
            this.FlushCommands();
            // Flip makes the buffered tail readable; its byte length divided by the stride gives
            // the number of carried vertices, 0 to 2.
            this.commandCounts[0] = this.pendingVertices.Flip().Remaining / this.vertexStride;
            this.commandModes[0] = this.commandModes[last];
            ((IGridBuffer)this.group.Buffer).Clear(this.writtenVertices, this.commandCounts[0]);
            this.mappedVertices.PutFromBuffer(this.pendingVertices, -1);
            this.ComputeVertexLimit();
            this.writtenVertices = this.commandCounts[0];
        }
        else if (this.writtenVertices >= this.vertexLimit)
        {
            this.pendingVertices.PutFloat((float)(x - this.origin.X));
            this.pendingVertices.PutFloat((float)(y - this.origin.Y));
            this.pendingVertices.PutFloat((float)(z - this.origin.Z));
            this.pendingVertices.PutInt32(PackedColor.ToAbgr8888(color, true));
        }

        ((IGridBuffer)this.group.Buffer).Clear(this.writtenVertices, 1);
        this.mappedVertices.PutFloat((float)(x - this.origin.X));
        this.mappedVertices.PutFloat((float)(y - this.origin.Y));
        this.mappedVertices.PutFloat((float)(z - this.origin.Z));
        this.mappedVertices.PutInt32(PackedColor.ToAbgr8888(color, true));
        // Counts toward the command at slot commandCount, which StartCommand opened.
        this.commandCounts[this.commandCount]++;
        this.writtenVertices++;
    }

    public void End()
    {
        // Only the outermost End flushes, ends the session and drops the mapping.
        if (--this.beginDepth > 0)
        {
            return;
        }

        if (this.commandCount > 0)
        {
            this.FlushCommands();
        }

        this.session.End();
        this.group.Buffer.Flush();
        this.mappedVertices = null;
    }

    protected override void ReleaseResources()
    {
        // Each owned object is disposed once and then nulled, so a repeated release skips it.
        if (this.font != null)
        {
            this.font.Dispose();
            this.font = null;
        }

        if (this.group != null)
        {
            this.group.Dispose();
            this.group = null;
        }

        if (this.pendingVertices != null)
        {
            this.pendingVertices.Dispose();
            this.pendingVertices = null;
        }

        if (this.session != null)
        {
            this.session.Dispose();
            this.session = null;
        }

        this.device = null;
        this.commandCounts = null;
        this.commandModes = null;
        this.mappedVertices = null;
        this.gridState = null;
        base.ReleaseResources();
    }

    private void ComputeVertexLimit()
    {
        // The limit is chosen so list primitives split only at a primitive boundary. Example: a
        // TriangleList with 1048571 written leaves 5, and 5 % 3 = 2, so the limit is 1048574 and
        // the last two vertices are kept. A LineList with an odd remainder keeps one vertex.
        int remaining = 1048576 - this.writtenVertices;
        switch (this.commandModes[this.commandCount])
        {
            case LayoutMode.LineList:
                this.vertexLimit = 1048576 - remaining % 2;
                break;
            // Strips always keep their last one or two vertices, the count a following line or
            // triangle shares with the one before it.
            case LayoutMode.LineStrip:
                this.vertexLimit = 1048575;
                break;
            case LayoutMode.TriangleList:
                this.vertexLimit = 1048576 - remaining % 3;
                break;
            case LayoutMode.TriangleStrip:
                this.vertexLimit = 1048574;
                break;
            default:
                this.vertexLimit = 1048576;
                break;
        }

        // If the command starts past the computed limit, the limit moves up to the write position.
        if (this.vertexLimit < this.writtenVertices)
        {
            this.vertexLimit = this.writtenVertices;
        }

        // Discards the tail kept for the previous command, so pendingVertices only ever holds the
        // current command's tail.
        this.pendingVertices.Rewind();
    }

    private void FlushCommands()
    {
        this.group.Buffer.Flush();
        this.device.BindGroup(this.group, -1, 0);
        int pending = this.commandCount;
        this.commandCount = 0;
        for (int index = 0; index < pending; index++)
        {
            int vertexCount = this.commandCounts[index];
            LayoutMode mode = this.commandModes[index];
            // Line commands get a zoom-dependent scale only when zoom is above 1; every other
            // command gets a zero scale. Apply receives 1 for scaled lines and 0 otherwise.
            bool scaled = (mode == LayoutMode.LineList || mode == LayoutMode.LineStrip) && this.commandZoom > 1f;
            this.session.Technique.Program.Scale = scaled ? DeviceState.ComputeZoomScale(this.commandZoom, this.viewportSize.Width, this.viewportSize.Height) : Vector32.Zero;
            this.session.Apply(scaled ? 1 : 0);
            this.gridState.Mode = mode;
            // Commands occupy consecutive vertex ranges, so each one draws from drawnVertices and
            // advances it by its count.
            this.gridState.Draw(this.drawnVertices, vertexCount);
            this.drawnVertices += vertexCount;
        }

        this.device.BindGroup(null, -1, 0);
        // When the whole buffer has been drawn, drawing restarts at 0 with a Discard lock;
        // otherwise writing continues after the drawn vertices.
        if (this.drawnVertices == 1048576)
        {
            this.drawnVertices = 0;
            this.mappedVertices = ((IGridBuffer)this.group.Buffer).Lock(Anchor.Discard, 3);
        }
        else
        {
            this.mappedVertices = ((IGridBuffer)this.group.Buffer).Lock(Anchor.NoOverwrite, -1);
        }

        // After a flush, every vertex written has also been drawn.
        this.writtenVertices = this.drawnVertices;
    }
}
