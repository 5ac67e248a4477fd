/// <summary>A type reference of the Cx code model (predefined, named, generic or array type).</summary>
internal abstract partial class TypeSymbol : SymbolNode
{
    /// <summary>Parses a type from its source text with the grammar's "type" rule.</summary>
    [Factory]
    public static TypeSymbol Parse(string text) => (TypeSymbol)ParserExtensions.ParseToObject(CodeUnit.Grammar.GetInstance().GetRule("type"), text);

    /// <summary>True for a generic type with type arguments.</summary>
    public virtual bool IsConstructed => false;

    /// <summary>
    /// The keyword types are shared singletons: they reject parents and stand for their own copies.
    /// Every other type reference is a node of its own, with a parent to look its name up from.
    /// </summary>
    public override bool AllowsParent => !(this is PredefinedType);

    /// <summary>The declaration this type denotes, looked up from where the type is written; null when there is none.</summary>
    public new SymbolNode Resolved => FindImplementation(this);

    /// <summary>The declaration this type denotes, looked up from <paramref name="scope"/>.</summary>
    public abstract SymbolNode FindImplementation(SymbolNode scope);

    public virtual SymbolNode Normalize() => this;

    /// <summary>True when both types denote the same declaration.</summary>
    public virtual bool IsExactly(TypeSymbol type)
    {
        if (type == this)
            return true;
        if (type == null)
            return false;
        SymbolNode declaration = Resolved;
        return declaration != null && declaration == type.Resolved;
    }

    /// <summary>True when a value of <paramref name="type"/> can be passed where this type is expected; without conversions, only the same type.</summary>
    public virtual bool IsCompatibleWith(TypeSymbol type) => IsExactly(type);

    /// <summary>The array type with this element type and <paramref name="rank"/> pairs of brackets.</summary>
    public ArrayType MakeArray(int rank) => new ArrayType(this, rank);

    public override SymbolNode Clone() => this;

    public override void Emit(CodeWriter writer, ScopedSettings settings) => WriteTo(writer, settings);

    public abstract override void WriteTo(CodeWriter writer, ScopedSettings settings);
}
