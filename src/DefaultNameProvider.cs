/// <summary>
/// Names every declaration, field and member with the naming style of the project that holds it.
/// </summary>
internal sealed class DefaultNameProvider : NameProvider
{
    public string GetFieldName(Symbol field)
    {
        return field.RequiredOwner.NamingStyle.GetFieldName(field);
    }

    public string GetMemberName(ParameterDeclaration member)
    {
        return member.RequiredOwner.NamingStyle.GetMemberName(member);
    }

    public string GetClassName(DeclarationBase declaration, bool useQualifiers = false)
    {
        return declaration.NamingStyle.GetClassName(declaration, useQualifiers);
    }
}
