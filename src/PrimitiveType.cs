/// <summary>A code-model node that names a type, parameter or namespace.</summary>
internal interface PrimitiveType
{
    /// <summary>The name the node is referred to by; null (IsNull) when it has none.</summary>
    MethodName ReferenceName { get; }
}
