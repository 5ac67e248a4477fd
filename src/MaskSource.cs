/*
 * Non-uniform brush that owns a canvas and draws it onto the target with the painter. It then
 * gives the target that canvas's scale and a curve map built from it, reading no layers and
 * writing those held in writeLayers.
 */
using System.Diagnostics.CodeAnalysis;

internal sealed partial class MaskSource : Brush
{
    public override bool IsUniform
    {
        get
        {
            return false;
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

    protected override void ReleaseResources()
    {
        // The canvas is owned here, so it is disposed on release.
        if (canvas != null)
        {
            canvas.Dispose();
            canvas = null;
        }

        base.ReleaseResources();
    }

    protected override void ApplyLayers(Painter painter, RenderTarget target, BufferOptions options)
    {
        painter.Draw(canvas, target.Canvas, options);
        target.Canvas.Scale = canvas.Scale;
        target.Canvas.CurveMap = CellInfoFactory.FromCanvas(canvas);
    }
}
