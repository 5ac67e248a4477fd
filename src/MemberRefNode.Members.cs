internal sealed partial class MemberRefNode
{
    /// <summary>The node that the reference resolves to; null while unresolved.</summary>
    SymbolNode IRootProvider.Root => parent;

    IReadOnlyList<TypeSymbol> IBufferedSource.Buffer => signature;

    /// <summary>Renders the referenced name, with its signature in parentheses when it has one.</summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.WriteText(member.ToString(), false);
        if (hasSignature)
        {
            writer.Open("(", ")");
            for (int i = 0; i < signature.Length; i++)
            {
                if (i > 0)
                {
                    writer.Comma(false);
                }
                signature.GetAt(i).Emit(writer, settings);
            }
            writer.Close();
        }
    }
}
