/// <summary>
/// An item that keeps its place in a list by index.
/// </summary>
internal interface OrderedItem
{
    int Index { get; }
}
