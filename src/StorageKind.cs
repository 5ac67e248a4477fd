/// <summary>
/// How a field is stored in generated C++: through a reference, or inline in its owner, which
/// needs the full definition of the field's type.
/// </summary>
internal enum StorageKind
{
    Reference,
    Inline
}
