/// <summary>A screen element that measures and draws itself.</summary>
internal interface INode
{
    /// <summary>True while the element changes from frame to frame.</summary>
    bool Animates { get; }

    /// <summary>True when the element takes input.</summary>
    bool Interacts { get; }

    Size2 Measure(RenderContext context);

    void Draw(RenderContext context, Rect bounds, bool tinted);
}
