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

    /// <summary>
    /// True when headers of non-public types go to an "__internals__" subfolder.
    /// </summary>
    bool UsesInternalsFolder => false;

    string GetFieldName(Symbol field);

    string GetMemberName(ParameterDeclaration member);

    string GetClassName(DeclarationBase declaration, bool useQualifiers = false);

    /// <summary>
    /// The name of a type in generated code; the class name unless a provider says otherwise.
    /// </summary>
    string GetTypeName(DeclarationBase declaration, bool useQualifiers) => GetClassName(declaration, useQualifiers);

    /// <summary>
    /// The name the source writers give a member, parameter or type: its field, member or class
    /// name. FormatName is the same under the name the C++ header writer uses.
    /// </summary>
    string GetName(Symbol symbol) => GetFieldName(symbol);

    string GetName(ParameterDeclaration parameter) => GetMemberName(parameter);

    string GetName(DeclarationBase declaration, bool useQualifiers = true) => GetTypeName(declaration, useQualifiers);

    string FormatName(Symbol symbol) => GetName(symbol);

    string FormatName(DeclarationBase declaration, bool useQualifiers = true) => GetName(declaration, useQualifiers);
}
