internal sealed partial class ParamRefNode
{
    /// <summary>The declaration that the referenced parameter belongs to, once resolved.</summary>
    SymbolNode IRootProvider.Root => owner;
}
