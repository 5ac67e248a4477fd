/*
 * Immutable record of one queued draw, holding its node, bounds, offset, scale and layer, as
 * RenderQueue stores it and returns it by id. Empty is the all-default value that GetCommand
 * returns for an unknown id.
 */
using System.Runtime.CompilerServices;

[TestHook]
[Flag]
[Inline]
internal partial struct RenderCommand : System.IEquatable<RenderCommand>, System.IComparable<RenderCommand>
{
    public static readonly RenderCommand Empty;
    public readonly Rect Bounds;
    public readonly float Scale;
    public readonly INode Node;
    public readonly Vector2f Offset;
    public readonly int Layer;

    static RenderCommand()
    {
    }

    internal RenderCommand(INode node, Rect bounds, Vector2f offset, float scale, int layer)
    {
        this.Scale = scale;
        this.Node = node;
        this.Layer = layer;
        this.Bounds = bounds;
        this.Offset = offset;
    }
}
