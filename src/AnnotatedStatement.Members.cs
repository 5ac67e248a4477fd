internal sealed partial class AnnotatedStatement
{
    /// <summary>
    /// Writes the native block as it is read: "#region Native {origin}", the C# text (annotation
    /// "CS"), then "#endregion".
    /// </summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.Write("#region Native {" + origin + "}", false).NewLine(1);
        string code = annotations.GetValueOrDefault("CS", null);
        if (code != null)
            writer.Write(code, false).NewLine(1);
        writer.Write("#endregion", false);
    }
}
