internal sealed partial class NamedReference
{
    /// <summary>
    /// The type of the member the name resolves to (looked up in the qualifier's type, instantiated
    /// with the type arguments); an empty type reference when it resolves to none.
    /// </summary>
    protected override LookupResult ComputeReturnType()
    {
        Symbol member = namedMembers.OptionalItem;
        return member == null || member.Scope4.IsDefault ? new EmptyTypeReference(this) : member.Scope4.Target;
    }
}
