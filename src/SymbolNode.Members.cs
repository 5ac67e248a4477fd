internal abstract partial class SymbolNode : IDescribable
{
    /// <summary>
    /// A reference (an <see cref="IRootProvider"/>) is resolved once it has found its root symbol;
    /// any other node counts as resolved.
    /// </summary>
    public bool IsResolved => !(this is IRootProvider provider) || provider.Root != null;

    /// <summary>Writes the node as source code, as <see cref="Emit"/> does.</summary>
    public virtual void WriteTo(CodeWriter writer, ScopedSettings settings) => Emit(writer, settings);
}
