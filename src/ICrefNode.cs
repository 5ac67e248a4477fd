/// <summary>
/// Marks the documentation nodes that name a type or member by a cref.
/// </summary>
internal interface ICrefNode
{
}
