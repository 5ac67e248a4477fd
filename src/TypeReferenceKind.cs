/// <summary>The kinds of type reference that <see cref="LookupResult.IsOfKind(TypeReferenceKind)"/> tells apart.</summary>
internal enum TypeReferenceKind
{
    Type,
    Array,
    TypeParameter,
    Primitive
}
