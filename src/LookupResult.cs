/// <summary>A reference to a type in the PSI code model, resolved to its declaration where there is one.</summary>
internal abstract partial class LookupResult : DeferredMember, ContextBase
{
    /// <summary>The declaration this reference resolves to, or null when it resolves to none.</summary>
    public DeclarationBase Declaration => GetDeclaredType();

    protected virtual DeclarationBase GetDeclaredType() => null;

    /// <summary>True when both references resolve to the same type.</summary>
    public virtual bool MatchesType(LookupResult other)
    {
        DeclarationBase mine = Declaration, theirs = other?.Declaration;
        return mine != null && theirs != null && mine.IsSameTypeAs(theirs);
    }

    /// <summary>True when this type derives from the type of <paramref name="other"/>.</summary>
    public bool IsSubtypeOf(LookupResult other)
    {
        DeclarationBase mine = Declaration, theirs = other?.Declaration;
        return mine != null && theirs != null && mine.IsDerivedFrom(theirs.FullName);
    }
}
