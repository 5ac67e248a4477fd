/// <summary>A brush that paints an owned canvas through the painter.</summary>
internal sealed partial class MaskSource
{
    private ILayerCanvas canvas;
    private readonly BufferOptions writeLayers;

    internal MaskSource(ILayerCanvas canvas, BufferOptions layers)
    {
        this.canvas = canvas;
        writeLayers = layers;
    }
}
