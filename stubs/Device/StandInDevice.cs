// Stand-in for the graphics device: no driver, everything the rendering code makes is kept in memory.
using System.Collections.Generic;

/// <summary>
/// The graphics device the stand-in settings make: buffers, textures, render targets and effects
/// are kept in memory under the ids it hands out; draws are recorded, and clears fill the color
/// pixels of the bound target, or of the device's own screen, which the device's render context
/// also draws its widgets onto.
/// </summary>
internal sealed class StandInDevice : DisposableBase, IElementNode
{
    private struct SavedState
    {
        public ResourceBindings Bindings;
        public Rect Viewport;
        public Rect Clip;
        public IRenderGroup Group;
    }

    private readonly StandInGraphics settings;
    private readonly StandInBufferFactory buffers;
    private readonly StandInTextureFactory textures;
    private readonly StandInDrawState state;
    private readonly StandInComputeQueue queue = new StandInComputeQueue();
    private readonly ColorBuffer screen;
    private readonly List<StandInDraw> draws = new List<StandInDraw>();
    private readonly List<IFilterRule> filters = new List<IFilterRule>();
    private readonly Stack<SavedState> saved = new Stack<SavedState>();
    private RenderContext context;
    private GpuResourceCache cache;
    private ResourceBindings bindings = ResourceBindings.Empty;
    private IRenderGroup group;
    private Rect viewport;
    private Rect clip;
    private int frameIndex;
    private int nextId;

    public StandInDevice(StandInGraphics settings) : base(false)
    {
        this.settings = settings;
        screen = ColorBuffer.Create(settings.Width, settings.Height);
        viewport = clip = Rect.Create(0, 0, settings.Width, settings.Height);
        buffers = new StandInBufferFactory(this);
        textures = new StandInTextureFactory(this);
        state = new StandInDrawState(this);
        context = new RenderContext(this);
        cache = new GpuResourceCache(context);
        context.WidgetCanvas = screen;
    }

    /// <summary>The device memory in bytes: the setting's megabytes, else 1 GiB.</summary>
    public long Memory => (settings.Memory > 0 ? settings.Memory : 1024) * 1048576L;

    /// <summary>The draws made so far.</summary>
    public System.Collections.Generic.IReadOnlyList<StandInDraw> Draws => draws;

    /// <summary>The device's own color pixels.</summary>
    public ColorBuffer Screen => screen;

    public ResourceBindings Bindings => bindings;

    public int NextId() => ++nextId;

    internal void Record(StandInDraw draw)
    {
        draw.Group = group;
        draws.Add(draw);
    }

    public IGridSource GridSource => buffers;

    public GpuResourceCache Cache => cache;

    public Rect Viewport => viewport;

    public string Name => "StandIn";

    public RenderContext Context => context;

    /// <summary>The stand-in draws into memory: its screen is always shown and never lost.</summary>
    public bool IsVisible => true;

    public bool IsLost => false;

    public IGridController Controller => queue;

    public string Description => "Graphics device stand-in (memory)";

    IGridState IElementNode.State => state;

    public int FrameIndex => frameIndex;

    public FilePath Path => settings.Label ?? FilePath.None;

    public Size2 Size => new Size2(settings.Width, settings.Height);

    public IGridFactory Factory => textures;

    public Rect ClipRect => clip;

    public IStateProvider StateProvider => queue;

    /// <summary>Clip space depth from 0 to 1.</summary>
    public bool DepthZeroToOne => true;

    public bool HasSeamlessCubemaps => true;

    public int ShaderLevel => 5;

    /// <summary>A technique is supported when it describes its shaders in stages the device knows, with a first pass.</summary>
    public bool Supports(GraphicsObject2 technique)
    {
        IItemSource2 effect;
        try
        {
            effect = StandInEffect<GraphicsObject2>.Create(technique);
        }
        catch (GraphicsException)
        {
            return false;
        }
        bool supported = effect.Contains(0);
        effect.Dispose();
        return supported;
    }

    /// <summary>The stand-in has no window to draw a document's view on.</summary>
    public bool CanLoad(IDocumentSource document) => false;

    /// <summary>Drops the draws recorded so far.</summary>
    public void Invalidate()
    {
        draws.Clear();
    }

    public void Clear(PaintFlags flags, long color = 0, float depth = 1, int stencil = 0)
    {
        StandInTarget target = bindings.Count > 0 ? bindings.GetAt(0) as StandInTarget : null;
        if ((flags & PaintFlags.Color) != 0)
        {
            ColorBuffer pixels = target != null ? target.Pixels : screen;
            pixels.FillRect(0, 0, pixels.Width4, pixels.Height4, color);
        }
        if ((flags & PaintFlags.Depth) != 0 && target != null)
        {
            target.Depth = depth;
        }
    }

    public IDirtyTracker CreateDirtyTracker() => new StandInFence();

    public IRenderGroup CreateGroup(VertexArray vertices, IndexBuffer indices = null, VertexArray instances = null) => new StandInGroup(vertices, indices, instances);

    /// <summary>The effect of the first filter that accepts the technique, else the stand-in's own.</summary>
    public IItemSource2 CreateItemSource(GraphicsObject2 technique)
    {
        foreach (IFilterRule filter in filters)
        {
            if (filter.Accepts(this, technique))
            {
                return filter.CreateSource(this, technique);
            }
        }
        return StandInEffect<GraphicsObject2>.Create(technique);
    }

    public IContainerNode CreateContainer(int width, int height, SurfaceFlags flags, long color = 0, float depth = 1, int stencil = 0)
    {
        StandInTarget target = new StandInTarget(NextId(), width, height, flags, (flags & SurfaceFlags.Multisampled) != 0 ? settings.Multisample.count : 1);
        target.Pixels.FillRect(0, 0, width, height, color);
        target.Depth = depth;
        return target;
    }

    public IRefreshableNode CreateRefreshable(IDocumentSource document)
    {
        throw GraphicsException.Create("StandInDevice.CreateRefreshable", "The graphics device stand-in has no window.");
    }

    public IRasterNode CreateRaster(int size, PixelFormat format, int levels = 1, bool mipmapped = true) => new StandInCubeTexture(NextId(), size, format, levels, mipmapped);

    public IFloatSource CreateTimer() => new StandInTimer();

    public ResourceBindings CreateBindings() => ResourceBindings.Empty;

    /// <summary>A copy of the bound target's pixels, or of the screen's.</summary>
    public ColorBuffer ReadColors(int index = 0, bool flag = true)
    {
        StandInTarget target = bindings.Count > index ? bindings.GetAt(index) as StandInTarget : null;
        ColorBuffer pixels = target != null ? target.Pixels : screen;
        ColorBuffer copy = ColorBuffer.Create(pixels.Width4, pixels.Height4);
        for (int y = 0; y < pixels.Height4; y++)
        {
            for (int x = 0; x < pixels.Width4; x++)
            {
                copy.SetPixel(x, y, pixels.GetPixel(x, y));
            }
        }
        return copy;
    }

    public void AddFilter(IFilterRule filter)
    {
        filters.Add(filter);
    }

    public void SetViewport(Rect rect)
    {
        viewport = rect;
    }

    /// <summary>Binds the group (null unbinds); with a count, also draws that many from start.</summary>
    public void DrawGroup(IRenderGroup group = null, int count = -1, int start = 0)
    {
        this.group = group;
        if (group != null && count >= 0)
        {
            ((IGridState)state).Draw(start, count);
        }
    }

    public void ApplyBindings(ResourceBindings bindings)
    {
        this.bindings = bindings;
    }

    /// <summary>Draws are kept when made: nothing waits.</summary>
    public void Flush()
    {
    }

    /// <summary>Ends the frame.</summary>
    public void SwapBuffers()
    {
        frameIndex++;
    }

    public void SetScissor(Rect rect)
    {
        clip = rect;
    }

    public bool IsReady() => true;

    public bool SupportsSurface(SurfaceFlags flags) => true;

    public bool TryComplete() => true;

    public void PushState()
    {
        saved.Push(new SavedState { Bindings = bindings, Viewport = viewport, Clip = clip, Group = group });
    }

    public void PopState()
    {
        if (saved.Count == 0)
        {
            return;
        }
        SavedState last = saved.Pop();
        bindings = last.Bindings;
        viewport = last.Viewport;
        clip = last.Clip;
        group = last.Group;
    }

    public void ResetState()
    {
        group = null;
        clip = Rect.Create(0, 0, settings.Width, settings.Height);
        state.Reset();
    }

    public void ResetTargets()
    {
        bindings = ResourceBindings.Empty;
    }

    protected override void ReleaseResources()
    {
        if (cache != null)
        {
            cache.Dispose();
            cache = null;
        }
        context = null;
        base.ReleaseResources();
    }
}
