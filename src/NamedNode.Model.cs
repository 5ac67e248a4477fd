internal sealed partial class NamedNode
{
    /// <summary>The prefix of a comment line that names a thrown exception type (see <see cref="ExceptionDocumentation"/>).</summary>
    private const string ThrowsPrefix = "THROWS:";

    /// <summary>
    /// The type that a "THROWS: name" line names, as a reference placed at this node so it resolves
    /// from here; null for any other line.
    /// </summary>
    public TypeReference DeclaredType
    {
        get
        {
            string text = Name.RawValue;
            if (text == null || !text.StartsWith(ThrowsPrefix, System.StringComparison.Ordinal))
                return null;
            TypeReference type = new TypeReference((Context)text.Substring(ThrowsPrefix.Length).Trim());
            type.Container = Name;
            return type;
        }
    }
}
