/// <summary>A node with a name (a text element, a symbol).</summary>
internal interface INamedNode
{
    string Name { get; }
}
