/*
 * Uniform brush that reads no layers and writes the layers held in writeLayers. It keeps a cached
 * shadow that both Flush and release discard.
 */
using System.Diagnostics.CodeAnalysis;

internal sealed partial class ShadowSource : Brush
{
    public override bool IsUniform
    {
        get
        {
            return true;
        }
    }

    public override BufferOptions ReadLayers
    {
        get
        {
            return BufferOptions.None;
        }
    }

    public override BufferOptions WriteLayers
    {
        get
        {
            return writeLayers;
        }
    }

    public override void Flush()
    {
        cachedShadow = null;
    }

    protected override void ReleaseResources()
    {
        cachedShadow = null;
        shadowSource = null;
        base.ReleaseResources();
    }
}
