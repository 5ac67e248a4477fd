/// <summary>A type declaration of a Cx code unit (class, struct, interface or enum).</summary>
internal abstract partial class SymbolModifier : SymbolNode
{
    protected SymbolModifier(MethodName name)
    {
        Name = name;
    }

    /// <summary>The declared type's name.</summary>
    public MethodName Name { get; }
}
