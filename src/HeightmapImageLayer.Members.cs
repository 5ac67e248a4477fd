/// <summary>Pixel layout and source of a heightmap image layer.</summary>
internal sealed partial class HeightmapImageLayer
{
    /// <summary>The pixel format of the image: 16-bit signed for displacement, 32-bit gray for elevation and coverage, 8- or 16-bit RGBA for texture and material.</summary>
    private RenderFlags2 pixelFormat
    {
        get => traits;
        set => traits = value;
    }

    /// <summary>The shape (cube or flat) of the heightmap the pixels come from.</summary>
    private SwitchState topology;

    /// <summary>The pixels along a row.</summary>
    private int width => rowWidth;

    /// <summary>The georeference of the pixels: the image transform.</summary>
    private Raster matrix
    {
        get => transform;
        set => transform = value;
    }

    /// <summary>The file the pixels come from.</summary>
    private FilePath path
    {
        get => region;
        set => region = value;
    }

    private void SetTopology(SwitchState shape)
    {
        topology = shape;
    }
}
