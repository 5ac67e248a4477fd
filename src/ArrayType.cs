/// <summary>An array type of a Cx type reference: the element type and the number of bracket pairs.</summary>
internal sealed partial class ArrayType : TypeSymbol
{
    private static readonly QualifiedName ArrayClassName = QualifiedName.Parse("System.Array");

    private readonly TypeSymbol elementType;
    private readonly int rank;

    public ArrayType(TypeSymbol elementType, int rank)
    {
        this.elementType = SymbolFinder<TypeSymbol>.SubstituteIn(elementType, this);
        this.rank = rank;
    }

    public TypeSymbol ElementType => elementType;

    /// <summary>The number of bracket pairs: "int[][]" has 2.</summary>
    public int Rank => rank;

    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);

    public override SymbolNode Clone() => new ArrayType(elementType, rank);

    /// <summary>Every array type stands for the class System.Array.</summary>
    public override SymbolNode FindImplementation(SymbolNode scope)
        => SymbolLookup.LookupQualifiedName(ArrayClassName, scope, true, false);

    /// <summary>Two array types are the same when their ranks and element types are.</summary>
    public override bool IsExactly(TypeSymbol type)
        => type is ArrayType other && other.rank == rank && elementType.IsExactly(other.elementType);

    public override void WriteTo(CodeWriter writer, ScopedSettings settings)
    {
        elementType.Emit(writer, settings);
        for (int i = 0; i < rank; i++)
            writer.Write("[]", false);
    }
}
