/// <summary>
/// A model node that can own local members: a scope, a parameter or a value.
/// </summary>
internal interface IOwner
{
}
