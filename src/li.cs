/// <summary>The kinds of type reference that <see cref="LookupResult.IsOfKind(li)"/> tells apart.</summary>
internal enum li
{
    Type,
    Array,
    TypeParameter,
    Primitive
}
