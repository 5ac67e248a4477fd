/*
 * Brush backed by an emitter. It reads the layers named in the emitter's options and always
 * reports the offscreen layer as written. It renders either straight into the target canvas or
 * through a temporary buffer.
 */
using System;
using System.Diagnostics.CodeAnalysis;

internal sealed partial class EmitterSource : Brush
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
            return emitter.Options;
        }
    }

    public override BufferOptions WriteLayers
    {
        get
        {
            return BufferOptions.Offscreen;
        }
    }

    protected override void ReleaseResources()
    {
        emitter = null;
        base.ReleaseResources();
    }

    protected override void ApplyLayers(Painter painter, RenderTarget target, BufferOptions options)
    {
        if ((emitter.Options & BufferOptions.Offscreen) == 0)
        {
            emitter.Render(target, target.Canvas.Pixels);
            return;
        }

        // With the offscreen flag, the emitter renders into a new buffer sized to the target, and
        // that buffer is then copied into the canvas pixels.
        ColorBuffer buffer = ColorBuffer.Create(target.Width, target.Height);
        emitter.Render(target, buffer);
        buffer.CopyTo((SampleBuffer<long>)target.Canvas.Pixels, 0, 0, -1, -1, 0, 0, 1, 1, ErrorCode.None);
    }
}
