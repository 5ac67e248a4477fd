/// <summary>
/// A model node that can be called.
/// </summary>
internal interface ICallableNode
{
}
