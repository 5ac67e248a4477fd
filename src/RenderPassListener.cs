/// <summary>
/// Observer with an empty callback for every render phase, so subclasses override only the ones
/// they need.
/// </summary>
internal abstract class RenderPassListener : IRenderObserver
{
    [Hook]
    public virtual void OnPrepare(IRenderContext context)
    {
    }

    [Hook]
    public virtual void OnBegin(IRenderContext context)
    {
    }

    [Hook]
    public virtual void OnActivate(IRenderContext context)
    {
    }

    [Hook]
    public virtual void OnElementDrawn(IRenderContext context, int index)
    {
    }

    [Hook]
    public virtual void OnDeactivate(IRenderContext context)
    {
    }

    protected RenderPassListener()
    {
    }
}
