/// <summary>
/// A model node that other nodes can depend on.
/// </summary>
internal interface IDependencySource
{
}
