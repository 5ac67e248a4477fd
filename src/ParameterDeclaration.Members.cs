internal sealed partial class ParameterDeclaration
{
    /// <summary>
    /// The symbol that declares this parameter: the nearest symbol up the parent chain.
    /// </summary>
    private Symbol OwnerSymbol => FindAncestor<Symbol>();

    /// <summary>How the parameter is passed (see <see cref="ParameterKind"/>).</summary>
    public ReferenceNode.EnumReference<ParameterMode> Mode => ParameterKind;

    /// <summary>A parameter marked Raw takes ownership of its argument.</summary>
    public bool IsOwning => HasRawAttribute;
}
