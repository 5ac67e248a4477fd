/// <summary>
/// Receives the references between the items of a graph, such as the rules of a grammar.
/// </summary>
internal interface IEdgeSink<T>
{
    void AddEdge(T from, T to);
}
