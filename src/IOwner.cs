/// <summary>
/// A model node that can own local members: a scope, a parameter or a value.
/// </summary>
internal interface IOwner
{
    /// <summary>
    /// True when code outside the owner may reach its members; owners are, unless one says
    /// otherwise.
    /// </summary>
    bool IsAccessible => true;

    /// <summary>
    /// True when the owner holds what it refers to and so may dispose it; a local value owns
    /// nothing by its declaration.
    /// </summary>
    bool IsOwning => false;
}
