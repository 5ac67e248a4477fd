/*
 * Brush that reads no layers and writes the layers its source names. It copies the source's
 * primary and secondary layers into the target canvas, then carries over the source's scale and
 * cell info.
 */
using System.Diagnostics.CodeAnalysis;

internal sealed partial class LightSource : Brush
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
            return source.LayerOptions;
        }
    }

    /// <summary>
    /// ApplyLayers and WriteLayers both dereference source, so neither can be used after release.
    /// </summary>
    protected override void ReleaseResources()
    {
        source = null;
        base.ReleaseResources();
    }

    protected override void ApplyLayers(Painter painter, RenderTarget target, BufferOptions options)
    {
        source.CopyLayers(target.Canvas, source.PrimaryLayer, source.SecondaryLayer, options, 0, 0, 0, 0, 1, 1, ErrorCode.None);
        target.Canvas.Scale = source.Scale;
        target.Canvas.CurveMap = source.CellInfo;
    }
}
