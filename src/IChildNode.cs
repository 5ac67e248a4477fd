/// <summary>
/// A model node that lives inside a member group, overload set or initializer.
/// </summary>
internal interface IChildNode
{
}
