/// <summary>A named type of a Cx type reference.</summary>
internal partial class ValueTypeNode : TypeSymbol
{
    private readonly QualifiedName name;

    public ValueTypeNode(QualifiedName name)
    {
        this.name = name;
    }

    /// <summary>The type's name as written, such as "System.IDisposable".</summary>
    public QualifiedName Name => name;

    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);

    public override SymbolNode Clone() => new ValueTypeNode(name);

    /// <summary>
    /// Looks the name up from <paramref name="scope"/>; the name of an attribute is also tried with
    /// the Attribute suffix.
    /// </summary>
    public override SymbolNode FindImplementation(SymbolNode scope)
        => SymbolLookup.LookupQualifiedName(name, scope, false, Parent is AttributeSymbol);

    public override void WriteTo(CodeWriter writer, ScopedSettings settings) => writer.Write(name.ToString(), false);
}
