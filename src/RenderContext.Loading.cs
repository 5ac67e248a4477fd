/// <summary>The device and the background loader of a render context, under the names the resource keys call.</summary>
internal partial class RenderContext
{
    private ResourceLoader loader;

    public IElementNode Graphics => device;

    /// <summary>The loader that creates streamed resources in the background; made on first use.</summary>
    public ResourceLoader Loader => loader ??= new ResourceLoader(this);

    /// <summary>The device's texture factory, which the plain fill texture is made with.</summary>
    public IGridFactory Surface => device.Factory;

    /// <summary>The image file at the path, as a texture of the device.</summary>
    public IGridCell LoadShape(FilePath path) => BufferFactoryExtensions.Allocate(device.Factory, path);
}
