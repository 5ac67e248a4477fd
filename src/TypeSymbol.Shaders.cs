/// <summary>The declaration a type reference denotes, as the shader writers ask for it.</summary>
internal abstract partial class TypeSymbol
{
    /// <summary>The declaration this type denotes; null when there is none.</summary>
    public SymbolNode Symbol => FindImplementation(this);

    /// <summary>True when the type denotes a declaration.</summary>
    public bool HasSymbol => Symbol != null;

    /// <summary>Same as <see cref="Symbol"/>.</summary>
    public SymbolNode Definition => Symbol;
}
