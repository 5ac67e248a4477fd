/// <summary>
/// Wraps another pass and reports each finished phase to an observer. Each phase call first updates
/// this wrapper's own state through the base class, then passes the call on, so the wrapper and the
/// inner pass track the same phase. Properties and setup calls are forwarded without touching
/// state. When End runs, OnEnd tells the observer which phase closed, passing the inner pass, and
/// then ends the inner pass, so the inner pass's own OnEnd work follows the notification.
/// </summary>
internal sealed class RenderPassForwarder : RenderPassBase
{
    private IRenderObserver observer;

    [Borrowed]
    private IRenderContext inner;

    public override IResourceSet RenderTarget
    {
        get
        {
            return this.inner.RenderTarget;
        }
    }

    public override IElementNode Device
    {
        get
        {
            return this.inner.Device;
        }
    }

    public override BlendMode3 Flags
    {
        get
        {
            return this.inner.Flags;
        }
    }

    public override GeometryBatch Batch
    {
        get
        {
            return this.inner.Batch;
        }
    }

    public override RenderContext Scene
    {
        get
        {
            return this.inner.Scene;
        }
    }

    public override RenderSurfaceManager RenderSurface
    {
        get
        {
            return this.inner.RenderSurface;
        }
    }

    public override void Begin()
    {
        base.Begin();
        this.inner.Begin();
    }

    public override void Prepare()
    {
        base.Prepare();
        this.inner.Prepare();
    }

    public override void Activate()
    {
        base.Activate();
        this.inner.Activate();
    }

    public override void Draw(CascadedShadowMap map, RenderOptions options = null)
    {
        base.Draw(map, options);
        this.inner.Draw(map, options);
    }

    public override bool TryDraw(ShadowCascade cascade)
    {
        base.TryDraw(cascade);
        // The base call records 6 plus the cascade index even though the inner pass decides the
        // result.
        return this.inner.TryDraw(cascade);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        this.inner.Deactivate();
    }

    /// <summary>
    /// Unlike the phase calls, this does not change the wrapper's state.
    /// </summary>
    public override void Begin(RenderContext context)
    {
        this.inner.Begin(context);
    }

    public override void Shutdown()
    {
        this.inner.Shutdown();
    }

    public override void TrySetSize(Size2 size)
    {
        this.inner.TrySetSize(size);
    }

    public override void Reserve(int count)
    {
        this.inner.Reserve(count);
    }

    protected override void ReleaseResources()
    {
        // Owns the wrapped pass: releasing the wrapper disposes it.
        if (this.inner != null)
        {
            this.inner.Dispose();
            this.inner = null;
        }

        this.observer = null;
        base.ReleaseResources();
    }

    protected override void OnEnd(int state)
    {
        switch (state)
        {
            case 1:
                this.observer.OnBegin(this.inner);
                break;
            case 2:
                this.observer.OnPrepare(this.inner);
                break;
            case 3:
                this.observer.OnActivate(this.inner);
                break;
            case 4:
                this.observer.OnDeactivate(this.inner);
                break;
            // Draw (state 5) has no observer callback. States from 6 up are cascades, reported
            // with index state - 6.
            case 5:
                break;
            default:
                this.observer.OnElementDrawn(this.inner, state - 6);
                break;
        }

        // Ending the inner pass after the notification keeps both state machines in step.
        this.inner.End();
    }

    internal RenderPassForwarder([Borrowed] IRenderContext inner, IRenderObserver observer)
    {
        this.inner = inner;
        this.observer = observer;
    }
}
