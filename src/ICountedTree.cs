/// <summary>A tree that knows how many items it holds.</summary>
internal interface ICountedTree
{
    int Count { get; }
}
