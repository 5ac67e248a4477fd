using System;
using System.Linq;

/// <summary>
/// The rules every kind of type reference answers: emptiness, equivalence, matching, the type
/// parameter it names and the declaration it stands for.
/// </summary>
internal abstract partial class LookupResult
{
    /// <summary>True only for the reference that stands for no type at all.</summary>
    public virtual bool IsEmpty => false;

    /// <summary>A reference that names a type but resolves to no declaration and no type parameter.</summary>
    public virtual bool IsError => !IsEmpty && Declaration == null && TypeParameter == null;

    /// <summary>The type parameter this reference names, or null.</summary>
    public NamespaceNode2 TypeParameter => GetNamespaceNode();

    /// <summary>The type parameter whose constraint applies to this reference; same as <see cref="TypeParameter"/>.</summary>
    public NamespaceNode2 Constraint => TypeParameter;

    /// <summary>The declaration this reference stands for; an array reference gives the instantiated array type.</summary>
    public DeclarationBase ResolvedType => CreateArrayType();

    protected virtual DeclarationBase CreateArrayType() => GetDeclaredType();

    /// <summary>
    /// The type parameter named by a plain type reference: the nearest enclosing method or
    /// declaration with a type parameter of that name.
    /// </summary>
    protected virtual NamespaceNode2 GetNamespaceNode()
    {
        if (!(this is TypeReference reference) || reference.Reference.IsDefault)
            return null;
        string name = (string)reference.Reference.Target;
        for (ContextBase node = Parent; node != null; node = node.Parent)
        {
            ItemList<NamespaceNode2> parameters = node is ClassSymbol3 method ? method.TypeParameters2 : (node as DeclarationBase)?.ChildNodes;
            if (parameters == null)
                continue;
            foreach (NamespaceNode2 parameter in parameters)
            {
                if (parameter.Label.IsNotDefault && parameter.Label.Target == name)
                    return parameter;
            }
        }
        return null;
    }

    /// <summary>This reference placed at <paramref name="slot"/> of a node, so that it resolves from there.</summary>
    public LookupResult PlacedAt(Child slot)
    {
        Container = slot;
        return this;
    }

    /// <summary>The type argument that <paramref name="member"/> (a type parameter) stands for in this reference; null if none.</summary>
    public virtual LookupResult FindMember(NamespaceNode2 member) => null;

    /// <summary>True when both references denote the same type.</summary>
    public virtual bool IsEquivalentTo(LookupResult other)
    {
        if (ReferenceEquals(this, other))
            return true;
        if (other == null || other.IsEmpty)
            return false;
        NamespaceNode2 parameter = TypeParameter;
        if (parameter != null)
            return parameter == other.TypeParameter;
        return MatchesType(other);
    }

    /// <summary>True when this reference denotes the type of that full name.</summary>
    public virtual bool IsEquivalentTo(Context name) => Declaration is DeclarationBase declaration && declaration.FullName == name;

    /// <summary>
    /// True when a value of this type fits where <paramref name="other"/> is expected: the same type,
    /// or a type parameter whose constraint the other type meets.
    /// </summary>
    public virtual bool Matches(LookupResult other)
    {
        if (IsEquivalentTo(other))
            return true;
        NamespaceNode2 parameter = other?.TypeParameter;
        return parameter != null && !IsEmpty && (parameter.Kind.StoredValue == ConstraintKind.None
            || SatisfiesConstraint(parameter.Kind.StoredValue == ConstraintKind.Class ? SymbolKind.Class : SymbolKind.Struct));
    }

    /// <summary>True when this reference denotes the type of that full name; same as <see cref="IsEquivalentTo(Context)"/>.</summary>
    public bool MatchesType(Context name) => IsEquivalentTo(name);

    /// <summary>True when a value of this type can be passed where <paramref name="target"/> is expected.</summary>
    public bool IsCompatibleWith(LookupResult target) => Matches(target) || IsSubtypeOf(target);

    /// <summary>True when the type meets at least one of the requirements.</summary>
    public bool SatisfiesAny(SymbolKind[] kinds) => kinds.Any(SatisfiesConstraint);

    /// <summary>True for the built-in type of that kind.</summary>
    public bool IsPrimitive(PrimitiveKind kind) => this is Defaults primitive && primitive.Kind.StoredValue == kind;

    /// <summary>True when the reference resolves to a declaration.</summary>
    public virtual bool IsOfKind() => HasDeclaration;

    /// <summary>True when the reference is of that kind (a named type, an array, a type parameter, a built-in type).</summary>
    public virtual bool IsOfKind(TypeReferenceKind kind)
    {
        switch (kind)
        {
            case TypeReferenceKind.Array: return this is ArrayTypeReference;
            case TypeReferenceKind.Primitive: return this is Defaults;
            case TypeReferenceKind.TypeParameter: return TypeParameter != null;
            default: return this is TypeReference && TypeParameter == null;
        }
    }
}
