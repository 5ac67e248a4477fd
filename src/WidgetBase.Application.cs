/// <summary>The surface a widget is attached to directly (as a widget application is), and the calls it passes on.</summary>
internal abstract partial class WidgetBase
{
    /// <summary>The frames per second the surface is painted at; 0 for a widget with no rate of its own (painted when its host paints).</summary>
    public virtual int DefaultPriority => 0;

    /// <summary>Sets the surface to render to: the widget begins rendering on a render context of its own for it.</summary>
    public virtual void Attach(IElementNode surface)
    {
        Begin(surface.Context);
    }

    /// <summary>Ends rendering on the attached surface and releases the render context Attach made.</summary>
    public virtual void Detach()
    {
        RenderContext context = Context;
        End();
        if (context != null)
            context.Dispose();
    }

    /// <summary>Sets the layer, as Reserve.</summary>
    public virtual void SetLayer(int layer)
    {
        Reserve(layer);
    }

    /// <summary>The surface was resized: the widget takes the new size, as TrySetSize.</summary>
    public virtual void OnPointerMove(Size2 size)
    {
        TrySetSize(size);
    }
}
