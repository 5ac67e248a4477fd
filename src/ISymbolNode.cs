/// <summary>
/// A named symbol of the persisted model.
/// </summary>
internal interface ISymbolNode
{
}
