/// <summary>The graphics device a render context draws with.</summary>
internal partial class RenderContext
{
    private readonly IElementNode device;

    /// <summary>A context drawing with the device, holding the device's resource cache.</summary>
    public RenderContext(IElementNode device) : this(device.Resources)
    {
        this.device = device;
    }

    public IElementNode Device
    {
        get { return device; }
    }
}
