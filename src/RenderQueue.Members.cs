internal sealed partial class RenderQueue
{
    /// <summary>Same as <see cref="Enqueue"/>: queues a node and returns its 1-based command id.</summary>
    public int Submit(INode node, Rect bounds, Vector2f offset, float scale, int layer)
    {
        return Enqueue(node, bounds, offset, scale, layer);
    }

    /// <summary>Same as <see cref="GetCommand"/>.</summary>
    public RenderCommand Lookup(int id)
    {
        return GetCommand(id);
    }
}
