/// <summary>
/// Receives the references between the rules of a grammar while it is built (see GrammarBuilder.PutData).
/// </summary>
internal interface GrammarList<T> : IEdgeSink<T>
{
}
