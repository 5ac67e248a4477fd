/// <summary>The surface a widget is attached to directly (as a widget application is), and the calls it passes on.</summary>
internal abstract partial class WidgetBase
{
    /// <summary>The frames per second the surface is painted at; 0 for a widget with no rate of its own (painted when its host paints).</summary>
    public virtual int DefaultPriority => 0;

    /// <summary>Sets the surface to render to: the widget begins rendering on a render context of its own for it.</summary>
    public virtual void Attach(IElementNode surface)
    {
        Begin(surface.anqr);
    }

    /// <summary>Ends rendering on the attached surface and releases the render context Attach made.</summary>
    public virtual void __ndfdf2e7cc9798c8da3debeb5()
    {
        RenderContext context = Context;
        __n5faafe70f8c43d0d5bb5dee1();
        if (context != null)
            context.Dispose();
    }

    /// <summary>Sets the layer, as Reserve.</summary>
    public virtual void __n5dcd20b7d4ce063d0eead2cc(int layer)
    {
        Reserve(layer);
    }

    /// <summary>The surface was resized: the widget takes the new size, as TrySetSize.</summary>
    public virtual void OnPointerMove(Size2 size)
    {
        TrySetSize(size);
    }
}
