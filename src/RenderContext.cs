/// <summary>The state a frame is drawn with: the resources (fonts, textures, buffers) of the device.</summary>
internal partial class RenderContext
{
    private readonly IResourceSet resources;

    public RenderContext(IResourceSet resources)
    {
        this.resources = resources;
    }

    public IResourceSet Resources
    {
        get { return resources ?? device?.Resources; }
    }
}
