/// <summary>A reference to a type in the PSI code model, resolved to its declaration where there is one.</summary>
internal abstract partial class LookupResult : DeferredMember, ContextBase
{
    /// <summary>The declaration this reference resolves to, or null when it resolves to none.</summary>
    public DeclarationBase Declaration => GetDeclaredType();

    protected virtual DeclarationBase GetDeclaredType() => null;
}
