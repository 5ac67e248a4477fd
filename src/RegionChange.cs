/// <summary>A change to one region of a layer canvas, sent to the canvas's change listeners.</summary>
internal sealed class RegionChange
{
    public readonly ILayerCanvas Layer;
    public readonly CubemapRect Region;

    public RegionChange(ILayerCanvas layer, CubemapRect region)
    {
        Layer = layer;
        Region = region;
    }

    /// <summary>The canvas that changed.</summary>
    public ILayerCanvas Source => Layer;

    public CubemapRect Rect => Region;

    public Orientation Face => Region.Face;
}
