/// <summary>A set of grammar symbols, handed to a grammar builder as the graph of its rules.</summary>
internal interface ISymbolSet<T> : IEdgeSink<T>
{
}
