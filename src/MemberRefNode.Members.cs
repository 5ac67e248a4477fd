internal sealed partial class MemberRefNode
{
    /// <summary>The node that the reference resolves to; null while unresolved.</summary>
    SymbolNode IRootProvider.Root => parent;

    IReadOnlyList<TypeSymbol> IBufferedSource.Buffer => signature;

    /// <summary>Renders the referenced name, with its signature in parentheses when it has one.</summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.lvy(member.ToString(), false);
        if (hasSignature)
        {
            writer.lvy("(", ")");
            for (int i = 0; i < signature.Length; i++)
            {
                if (i > 0)
                {
                    writer.lvz(false);
                }
                signature.GetAt(i).Emit(writer, settings);
            }
            writer.lwd();
        }
    }
}
