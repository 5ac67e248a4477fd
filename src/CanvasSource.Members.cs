/// <summary>The <see cref="IDataSession"/> view of a canvas source, in terms of its own members.</summary>
abstract partial class CanvasSource
{
    Region IDataSession.Reader => Region;

    BufferOptions IDataSession.Writer => Extent;

    VerticalRange IDataSession.Cursor => Behavior;

    /// <summary>The block size of the canvases this source opens.</summary>
    int ISequenced.Sequence => Resolution;

    Raster ISourced.Source => Format;

    RasterGridPosition ILayerInfo.Layer => Source8;

    public ConfigValue ToConfig()
    {
        return __nc52c5cb159fd21bc7eede5ba();
    }
}
