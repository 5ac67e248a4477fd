/// <summary>
/// Gives the names that generated code uses for declarations, fields and members; a project's
/// naming style is one.
/// </summary>
internal interface NameProvider
{
    /// <summary>
    /// True for a provider that rewrites every name it is given.
    /// </summary>
    bool AlwaysRewriteName => false;

    string GetFieldName(Symbol field);

    string GetMemberName(ParameterDeclaration member);

    string GetClassName(DeclarationBase declaration, bool useQualifiers = false);

    /// <summary>
    /// The name of a type in generated code; the class name unless a provider says otherwise.
    /// </summary>
    string GetTypeName(DeclarationBase declaration, bool useQualifiers) => GetClassName(declaration, useQualifiers);
}
