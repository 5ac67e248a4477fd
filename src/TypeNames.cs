/// <summary>
/// Qualified names of declarations as generated code spells them.
/// </summary>
internal static class TypeNames
{
    /// <summary>
    /// The namespace of the declaration followed by the name the provider gives it.
    /// </summary>
    public static Context GetQualifiedName(NameProvider names, DeclarationBase declaration)
    {
        return declaration.ContainingType.Names.aidf.Append(names.GetTypeName(declaration, false));
    }
}
