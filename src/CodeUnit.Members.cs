internal sealed partial class CodeUnit
{
    /// <summary>
    /// The namespace of the unit followed by the name of its declaration, e.g. System.String.
    /// </summary>
    public QualifiedName FullName => namespaceName.AppendPart(declaration.Name);

    /// <summary>
    /// Writes the unit as C# source: its usings, then its declaration inside a namespace block.
    /// </summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        for (int i = 0; i < usings.Length; i++)
        {
            writer.Write("using", false).Space(true).Write(usings.GetAt(i).ToString(), false).Write(";", false).NewLine(1);
        }

        if (usings.Length > 0)
        {
            writer.NewLine(1);
        }

        writer.Write("namespace", false).Space(true).Write(namespaceName.ToString(), false).NewLine(1);
        writer.OpenBrace().Indent(1);
        writer.BeginLine();
        declaration.Emit(writer, settings);
        writer.Unindent(1).NewLine(1).Close();
    }
}
