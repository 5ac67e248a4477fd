internal sealed partial class NamedNode
{
    /// <summary>
    /// The exception type that a throws specifier in this comment names: its declared type; null
    /// when it names none.
    /// </summary>
    public TypeReference ThrowsType => DeclaredType;
}
