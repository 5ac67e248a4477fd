using System;

internal abstract partial class DelegatingLayer<TTarget>
{
    /// <summary>Visits from the wrapped target arrive here and go on to Dispatch.</summary>
    public void NotifyTyped(TileVisit visit)
    {
        Dispatch(visit);
    }

    /// <summary>By default a tile is the wrapped target's tile.</summary>
    protected override Result FillTile(Orientation face, int level, int x, int y, ColorBuffer buffer, int offsetX, int offsetY)
    {
        return ((IRenderSurface<ColorBuffer>)wrapped).RenderAt(face, level, x, y, buffer, offsetX, offsetY);
    }

    /// <summary>By default the configuration is the wrapped target's.</summary>
    public override ConfigValue ToConfig()
    {
        return wrapped.ToConfig();
    }
}
