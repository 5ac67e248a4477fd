/// <summary>
/// Tracks a render pass's current phase as an integer: Begin sets 1, Prepare 2, Activate 3,
/// Deactivate 4, Draw 5, and TryDraw 6 plus the cascade index. End hands that state to OnEnd and
/// then steps back one level. Subclasses use OnEnd to react to whichever phase has just closed.
/// </summary>
internal abstract class RenderPassBase : DisposableBase, IRenderContext, Disposable, IDisposableResource, System.IDisposable, IRenderEvents
{
    private int state;

    public abstract IResourceSet RenderTarget
    {
        get;
    }

    public abstract IElementNode Device
    {
        get;
    }

    public abstract BlendMode3 Flags
    {
        get;
    }

    public abstract GeometryBatch Batch
    {
        get;
    }

    public abstract RenderContext Scene
    {
        get;
    }

    public abstract RenderSurfaceManager RenderSurface
    {
        get;
    }

    public abstract void Begin(RenderContext context);

    public abstract void Shutdown();

    public abstract void TrySetSize(Size2 size);

    public abstract void Reserve(int count);

    public virtual void Begin()
    {
        this.state = 1;
    }

    public virtual void Prepare()
    {
        this.state = 2;
    }

    public virtual void Activate()
    {
        this.state = 3;
    }

    public virtual void Draw(CascadedShadowMap map, RenderOptions options = null)
    {
        this.state = 5;
    }

    public virtual bool TryDraw(ShadowCascade cascade)
    {
        this.state = 6 + cascade.Index;
        return false;
    }

    public virtual void Deactivate()
    {
        this.state = 4;
    }

    public virtual IRenderContext WrapWithListener(IRenderObserver observer)
    {
        // The forwarder disposes this pass when it is released, so the wrapper takes over
        // disposal.
        return new RenderPassForwarder(this, observer);
    }

    public void End()
    {
        this.OnEnd(this.state);
        int current = this.state;
        // State 1 returns to 0, states 2 to 5 return to 1, and any other value, including a
        // cascade state, returns to 5. Example: TryDraw on cascade 2 sets 8, and End reports 8,
        // then restores 5, the Draw state.
        if (current == 1)
        {
            this.state = 0;
        }
        else if (current >= 2 && current <= 5)
        {
            this.state = 1;
        }
        else
        {
            this.state = 5;
        }
    }

    [Hook]
    public virtual void Reset()
    {
    }

    [Hook]
    protected virtual void OnEnd(int state)
    {
    }

    protected RenderPassBase()
        : base(false)
    {
    }
}
