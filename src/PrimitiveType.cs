/// <summary>A code-model node that names a type, parameter or namespace.</summary>
internal interface PrimitiveType
{
    /// <summary>The name the node is referred to by; null (IsNull) when it has none.</summary>
    MethodName ReferenceName { get; }

    /// <summary>Same as <see cref="ReferenceName"/>.</summary>
    MethodName Name => ReferenceName;

    /// <summary>Same as <see cref="ReferenceName"/>.</summary>
    MethodName Identifier => ReferenceName;
}
