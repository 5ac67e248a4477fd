internal sealed partial class RenderPass : RenderPassBase
{
    /// <summary>
    /// One more than the index of the cascade begun by the last successful TryDraw; 0 means no
    /// cascade is waiting to be rendered in OnEnd.
    /// </summary>
    private int pendingCascade;

    private IElementNode device;

    /// <summary>
    /// The features asked for. Begin narrows them by device support into useShadows and
    /// useComposite, and Flags reports only those resolved values.
    /// </summary>
    private readonly BlendMode3 requestedFlags;

    private RenderContext scene;

    [Borrowed]
    private RenderSurfaceManager surfaces;

    [Borrowed]
    private PostFilter postFilter;

    [Borrowed]
    private GeometryBatch batch;

    private ResourceBindings sceneBindings;

    private ResourceBindings compositeBindings;

    private CascadedShadowMap shadowMap;

    [Borrowed]
    private ShadowMappingResource shadowResource;

    [Borrowed]
    private IContainerNode colorTarget;

    [Borrowed]
    private IContainerNode depthTarget;

    private bool useComposite;

    private bool useShadows;

    private Rect viewport;

    public override IResourceSet RenderTarget
    {
        get
        {
            if (this.scene != null)
            {
                return this.scene.Resources;
            }

            return null;
        }
    }

    public override IElementNode Device
    {
        get
        {
            return this.device;
        }
    }

    public override BlendMode3 Flags
    {
        get
        {
            // Reports what Begin enabled, which can be fewer features than requestedFlags.
            BlendMode3 flags = BlendMode3.None;
            if (this.useShadows)
            {
                flags |= BlendMode3.Shadows;
            }

            if (this.useComposite)
            {
                flags |= BlendMode3.Composite;
            }

            return flags;
        }
    }

    public override GeometryBatch Batch
    {
        get
        {
            return this.batch;
        }
    }

    public override RenderContext Scene
    {
        get
        {
            return this.scene;
        }
    }

    public override RenderSurfaceManager RenderSurface
    {
        get
        {
            return this.surfaces;
        }
    }

    public override void Prepare()
    {
        base.Prepare();
        this.surfaces.Invalidate();
    }

    public override void Activate()
    {
        base.Activate();
        // In composite mode, the scene bindings are bound and the pass viewport is set before the
        // surfaces begin.
        if (this.useComposite)
        {
            this.device.ResetState();
            this.device.BindResources(this.sceneBindings);
            this.device.SetViewport(this.viewport);
        }

        this.surfaces.Begin();
        this.surfaces.State = ShadowCasterToggle.Off;
    }

    public override void Draw(CascadedShadowMap map, RenderOptions options = null)
    {
        base.Draw(map, options);
        this.shadowMap = map;
        // While shadows are on, the shadow resource is acquired once and kept across draws. When
        // shadows are off, any resource still held is released.
        if (this.useShadows)
        {
            if (this.shadowResource == null)
            {
                this.shadowResource = (ShadowMappingResource)this.RenderTarget.Acquire(map);
            }
        }
        else if (this.shadowResource != null)
        {
            this.shadowResource.Dispose();
            this.shadowResource = null;
        }

        // Without a shadow resource, parameters are bound directly on the render target. Caller
        // options are applied after the surface options, so both are set and the caller's come
        // last.
        if (this.shadowResource == null)
        {
            ShadowMappingResource.BindParameters(this.RenderTarget, this.surfaces.Options);
            if (options != null)
            {
                ShadowMappingResource.BindParameters(this.RenderTarget, options);
            }
        }
        else
        {
            this.shadowResource.SetParameters(map, this.surfaces.Options);
            if (options != null)
            {
                this.shadowResource.SetParameters(map, options);
            }

            // The surfaces restart with the caster toggle on for the cascade draws that follow.
            this.surfaces.Begin();
            this.surfaces.State = ShadowCasterToggle.On;
        }
    }

    public override bool TryDraw(ShadowCascade cascade)
    {
        base.TryDraw(cascade);
        // Fails if there is no shadow resource or it refuses this cascade; pendingCascade is then
        // cleared so OnEnd renders nothing.
        if (this.shadowResource == null || !this.shadowResource.Begin(cascade))
        {
            this.pendingCascade = 0;
            return false;
        }

        this.surfaces.Shadows.Select(this.shadowMap, cascade.Index);
        // Stored as index plus one so that cascade 0 can be told apart from no cascade; OnEnd
        // subtracts the 1 again.
        this.pendingCascade = cascade.Index + 1;
        return true;
    }

    public override void Deactivate()
    {
        base.Deactivate();
        if (this.useComposite)
        {
            this.device.BindResources(this.compositeBindings);
            this.device.Clear(PaintFlags.Color, -281474976710656L, 1f, 0);
            this.device.SetViewport(this.viewport);
        }
    }

    public override void Begin(RenderContext context)
    {
        this.scene = context;
        this.device = context.Device;
        // Shadows need the Shadows flag and both device checks. Composite needs shader level 2 or
        // higher, the Composite flag, and support for both render-target formats.
        this.useShadows = (this.requestedFlags & BlendMode3.Shadows) != 0 && this.device.Supports(SurfaceFlags.DepthFormat) && this.device.Supports(SurfaceFlags.RenderTarget | SurfaceFlags.ShadowCompare | SurfaceFlags.DepthFormat);
        this.useComposite = this.device.ShaderLevel >= 2 && (this.requestedFlags & BlendMode3.Composite) != 0 && this.device.Supports(SurfaceFlags.RenderTarget | SurfaceFlags.Float16) && this.device.Supports(SurfaceFlags.RenderTarget | SurfaceFlags.Float32);
        // The post filter serves both cascade rendering and the composite pass, so it is created
        // if either feature is on.
        if (this.useShadows || this.useComposite)
        {
            this.postFilter = (PostFilter)context.Device.CreateRenderer(new ProcessEffect());
        }

        this.surfaces = new RenderSurfaceManager(this.device, null);
        this.batch = new GeometryBatch(this.device);
    }

    public override void Shutdown()
    {
        if (this.postFilter != null)
        {
            this.postFilter.Dispose();
            this.postFilter = null;
        }

        if (this.surfaces != null)
        {
            this.surfaces.Dispose();
            this.surfaces = null;
        }

        if (this.batch != null)
        {
            this.batch.Dispose();
            this.batch = null;
        }

        if (this.shadowResource != null)
        {
            this.shadowResource.Dispose();
            this.shadowResource = null;
        }

        if (this.colorTarget != null)
        {
            this.colorTarget.Dispose();
            this.colorTarget = null;
        }

        if (this.depthTarget != null)
        {
            this.depthTarget.Dispose();
            this.depthTarget = null;
        }

        this.device = null;
        this.scene = null;
        // Disposes the same owned objects as ReleaseResources and resets both bindings to Empty.
        this.sceneBindings = ResourceBindings.Empty;
        this.compositeBindings = ResourceBindings.Empty;
    }

    public override void TrySetSize(Size2 size)
    {
    }

    public override void Reserve(int count)
    {
    }

    public override void Reset()
    {
        // Dropping the shadow resource makes the next Draw acquire a new one; the surface options
        // are released as well.
        if (this.shadowResource != null)
        {
            this.shadowResource.Dispose();
            this.shadowResource = null;
        }

        this.surfaces.Options.Release();
    }

    protected override void ReleaseResources()
    {
        if (this.postFilter != null)
        {
            this.postFilter.Dispose();
            this.postFilter = null;
        }

        if (this.surfaces != null)
        {
            this.surfaces.Dispose();
            this.surfaces = null;
        }

        if (this.batch != null)
        {
            this.batch.Dispose();
            this.batch = null;
        }

        if (this.shadowResource != null)
        {
            this.shadowResource.Dispose();
            this.shadowResource = null;
        }

        if (this.colorTarget != null)
        {
            this.colorTarget.Dispose();
            this.colorTarget = null;
        }

        if (this.depthTarget != null)
        {
            this.depthTarget.Dispose();
            this.depthTarget = null;
        }

        this.device = null;
        this.scene = null;
        this.sceneBindings = ResourceBindings.Empty;
        this.compositeBindings = ResourceBindings.Empty;
        this.shadowMap = null;
        base.ReleaseResources();
    }

    protected override void OnEnd(int state)
    {
        // A cascade begun in TryDraw is finished here, whatever the state: the surfaces are
        // committed and invalidated, then the cascade is rendered with the post filter.
        if (this.pendingCascade > 0)
        {
            this.surfaces.Commit(1, 0);
            this.surfaces.Invalidate();
            this.shadowResource.Render(this.postFilter, this.pendingCascade - 1);
            this.pendingCascade = 0;
        }

        switch (state)
        {
            // State 3 means Activate was the last phase.
            case 3:
                this.surfaces.Commit(1, 0);
                return;
            // State 4 follows Deactivate: the surfaces are committed and ended. In composite mode
            // the color and depth targets are then drawn over the whole device through the post
            // filter.
            case 4:
                this.surfaces.Commit(2, this.useComposite ? 1 : 0);
                this.surfaces.End();
                if (this.useComposite)
                {
                    this.device.ResetTargets();
                    this.colorTarget.Present();
                    this.depthTarget.Present();
                    Size2 size = this.device.Size;
                    this.device.SetViewport(Rect.Create(0, 0, size.Width, size.Height));
                    this.device.SetScissor(this.viewport);
                    this.postFilter.Begin();
                    ProcessEffect effect = this.postFilter.Technique;
                    effect.Input = this.colorTarget.Texture;
                    effect.InputSecond = this.depthTarget.Texture;
                    // Offset is the size of one pixel in texture units; for a 1920 by 1080 device
                    // it is (1/1920, 1/1080).
                    effect.Offset = new Vector2f(1f / size.Width, 1f / size.Height);
                    this.postFilter.Apply(1);
                    FullScreenQuad quad;
                    // The quad is looked up or created through the shared factory key; if null
                    // comes back, nothing is drawn.
                    if ((quad = (FullScreenQuad)this.device.Resources.GetOrCreate(FullScreenQuad.Factory, null)) != null)
                    {
                        quad.Render();
                    }

                    this.postFilter.End();
                    this.device.SetViewport(this.viewport);
                    return;
                }
                break;
            // State 5 follows Draw: the surfaces end and the shadow map stored by Draw is dropped.
            case 5:
                this.surfaces.End();
                this.shadowMap = null;
                break;
            // Other states, including 1, 2 and the cascade states from 6 up, need no work beyond
            // the pending cascade.
            default:
                return;
        }
    }
}
