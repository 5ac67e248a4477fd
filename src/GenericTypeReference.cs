/// <summary>A generic type of a Cx type reference: name and type arguments.</summary>
internal sealed partial class GenericTypeReference : ValueTypeNode
{
    private readonly IIndexedList<TypeSymbol> typeArguments;

    public GenericTypeReference(QualifiedName name, IIndexedList<TypeSymbol> typeArguments) : base(name)
    {
        this.typeArguments = SymbolFinder<TypeSymbol>.SubstituteAll(typeArguments, this);
    }

    public IReadOnlyList<TypeSymbol> TypeArguments => typeArguments;

    public override bool IsConstructed => true;

    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);

    public override SymbolNode Clone() => new GenericTypeReference(Name, typeArguments);

    /// <summary>As "List&lt;int&gt;": the name, then the type arguments in angle brackets.</summary>
    public override void WriteTo(CodeWriter writer, ScopedSettings settings)
    {
        base.WriteTo(writer, settings);
        writer.OpenAngle();
        for (int i = 0; i < typeArguments.Length; i++)
        {
            if (i > 0)
                writer.Comma(true).Space(true);
            typeArguments.GetAt(i).Emit(writer, settings);
        }
        writer.Close();
    }
}
