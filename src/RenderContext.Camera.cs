using System;
using System.Collections.Generic;

/// <summary>The device of a render context and the drawing the camera overlay does on the widget canvas.</summary>
internal partial class RenderContext
{
    private readonly Stack<Size2> transforms = new Stack<Size2>();

    public IElementNode ElementNode => device;

    /// <summary>Moves the translation by the rounded offset; <see cref="PopTransform"/> puts the previous one back.</summary>
    public void Translate(Vector2f offset)
    {
        transforms.Push(origin);
        Translate((int)Math.Round(offset.X), (int)Math.Round(offset.Y));
    }

    public void PopTransform()
    {
        if (transforms.Count > 0)
        {
            origin = transforms.Pop();
        }
    }

    /// <summary>A disc of the radius around (x, y): a one-pixel outline in the stroke colour, filled with the fill colour.</summary>
    public void DrawCircle(float x, float y, float radius, long stroke, long fill)
    {
        ColorBuffer target = WidgetCanvas;
        int cx = (int)Math.Round(x);
        int cy = (int)Math.Round(y);
        int r = (int)Math.Round(radius);
        for (int dy = -r; dy <= r; dy++)
        {
            int half = (int)Math.Round(Math.Sqrt(Math.Max(0, r * r - dy * dy)));
            int start = cx - half;
            int end = cx + half + 1;
            if (Math.Abs(dy) == r)
            {
                Span(target, start, end, cy + dy, stroke != 0L ? stroke : fill);
                continue;
            }
            // The outline spans from this row's half width in to the next outer row's.
            int outer = Math.Abs(dy) + 1;
            int inner = (int)Math.Round(Math.Sqrt(Math.Max(0, r * r - outer * outer)));
            int edge = Math.Max(1, half - inner);
            if (stroke != 0L)
            {
                Span(target, start, start + edge, cy + dy, stroke);
                Span(target, end - edge, end, cy + dy, stroke);
                start += edge;
                end -= edge;
            }
            if (fill != 0L && end > start)
            {
                Span(target, start, end, cy + dy, fill);
            }
        }
    }
}
