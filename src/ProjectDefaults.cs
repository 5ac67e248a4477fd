/// <summary>The defaults of project settings.</summary>
internal static class ProjectDefaults
{
    /// <summary>The naming style of projects without a naming-style property: the declared names, unchanged.</summary>
    public static readonly NameProvider DefaultNamingStyle = new DeclaredNames();

    private sealed class DeclaredNames : NameProvider
    {
        public string GetFieldName(Symbol field) => field.Name.Target;

        public string GetMemberName(ParameterDeclaration member) => member.Name.Target;

        /// <summary>With qualifiers, the full dotted name without the global marker: "A.B.C".</summary>
        public string GetClassName(DeclarationBase declaration, bool useQualifiers = false)
            => useQualifiers ? (string)declaration.FullName.ToKey() : declaration.Name.Target;
    }
}
