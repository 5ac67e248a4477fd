/// <summary>
/// An edge of a DirectedGraph, from one node to another.
/// </summary>
internal sealed class GraphEdge<T>
{
    public readonly GraphNode<T> From;
    public readonly GraphNode<T> To;

    internal GraphEdge(GraphNode<T> from, GraphNode<T> to)
    {
        From = from;
        To = to;
    }
}
