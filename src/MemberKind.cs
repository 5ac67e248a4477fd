/// <summary>
/// What a member of a type is in generated code.
/// </summary>
internal enum MemberKind
{
    Field,
    Method
}
