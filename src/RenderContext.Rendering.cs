/// <summary>The graphics device a render context draws with.</summary>
internal partial class RenderContext
{
    private readonly IElementNode device;

    /// <summary>A context drawing with the device; its resources are the device's cache, read when asked for, as the device may make that cache with this context.</summary>
    public RenderContext(IElementNode device)
    {
        this.device = device;
    }

    public IElementNode Device
    {
        get { return device; }
    }
}
