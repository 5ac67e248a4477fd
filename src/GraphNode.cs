/// <summary>
/// A node of a DirectedGraph with its incoming and outgoing edges.
/// </summary>
internal sealed class GraphNode<T>
{
    public readonly T Value;
    internal readonly ArrayList<GraphEdge<T>> incoming;
    internal readonly ArrayList<GraphEdge<T>> outgoing;

    public IReadOnlyList<GraphEdge<T>> Incoming => incoming;
    public IReadOnlyList<GraphEdge<T>> Outgoing => outgoing;

    internal GraphNode(T value)
    {
        Value = value;
        incoming = new ArrayList<GraphEdge<T>>(4);
        outgoing = new ArrayList<GraphEdge<T>>(4);
    }
}
