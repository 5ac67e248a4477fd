/// <summary>The rest of ContractName: the symbol it names, and its source.</summary>
internal sealed partial class ContractName
{
    /// <summary>The symbol the name was resolved to; null until it is resolved.</summary>
    public SymbolNode Root => resolved;

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.Write(source.ToString(), false);
    }
}
