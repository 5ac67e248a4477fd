/// <summary>Kind of a type symbol, as tested by constraints and code writers.</summary>
internal enum SymbolKind
{
    None,
    Primitive,
    Value,
    ValueType,
    Struct,
    Enum,
    Reference,
    ReferenceType,
    Object,
    String,
    Array,
    Class,
    SimpleClass,
    Interface,
    Delegate,
    Exception,
    Disposable,
    Extension,
    Shared,
    Tuple
}
