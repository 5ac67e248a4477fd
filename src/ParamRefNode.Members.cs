internal sealed partial class ParamRefNode
{
    MethodName PrimitiveType.ReferenceName => paramName;

    /// <summary>The declaration that the referenced parameter belongs to, once resolved.</summary>
    SymbolNode IRootProvider.Root => owner;
}
