/// <summary>A reference to a type in the PSI code model, resolved to its declaration where there is one.</summary>
internal abstract partial class LookupResult : DeferredMember, ContextBase
{
    /// <summary>The declaration this reference resolves to (for an array, System.Array of the element type), or null when it resolves to none.</summary>
    public DeclarationBase Declaration => CreateArrayType();

    /// <summary>Same as <see cref="Declaration"/>.</summary>
    public DeclarationBase Definition => CreateArrayType();

    protected virtual DeclarationBase GetDeclaredType() => null;

    /// <summary>True when the declaration is exactly of <paramref name="kind"/>; Object is System.object itself.</summary>
    public bool IsKind(SymbolKind kind) => Declaration is DeclarationBase declaration
        && (kind == SymbolKind.Object ? declaration.FullName == WellKnownNames.ObjectName : declaration.TypeKind == kind);

    /// <summary>True when the type can stand where <paramref name="kind"/> is required (see <see cref="Includes"/>).</summary>
    public virtual bool SatisfiesConstraint(SymbolKind kind) => Declaration is DeclarationBase declaration
        && (kind == SymbolKind.Disposable ? declaration.IsDerivedFrom(WellKnownNames.DisposableName) : Includes(kind, declaration.TypeKind));

    /// <summary>
    /// True when a type of kind <paramref name="actual"/> meets the requirement <paramref name="kind"/>:
    /// the same kind, or a reference kind for Class/ReferenceType, or a value kind for Struct/ValueType.
    /// </summary>
    public static bool Includes(SymbolKind kind, SymbolKind actual)
    {
        if (kind == actual)
            return true;
        switch (kind)
        {
            case SymbolKind.Class:
            case SymbolKind.ReferenceType:
                return IsReferenceKind(actual) && (kind != SymbolKind.Class || (actual != SymbolKind.Interface && actual != SymbolKind.Delegate));
            case SymbolKind.Struct:
            case SymbolKind.Value:
            case SymbolKind.ValueType:
                return actual == SymbolKind.Struct || actual == SymbolKind.Enum || actual == SymbolKind.Primitive || actual == SymbolKind.Tuple
                    || actual == SymbolKind.Value || actual == SymbolKind.ValueType;
            default:
                return false;
        }
    }

    private static bool IsReferenceKind(SymbolKind kind)
    {
        switch (kind)
        {
            case SymbolKind.Class:
            case SymbolKind.SimpleClass:
            case SymbolKind.Interface:
            case SymbolKind.Delegate:
            case SymbolKind.String:
            case SymbolKind.Array:
            case SymbolKind.Exception:
            case SymbolKind.Object:
            case SymbolKind.Reference:
            case SymbolKind.ReferenceType:
                return true;
            default:
                return false;
        }
    }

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
