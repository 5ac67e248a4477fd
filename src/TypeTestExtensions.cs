/// <summary>
/// Classifies an owner by runtime type; IsLocalMember also requires a parameter held in the
/// ValueSlot of its ValueNode2 parent.
/// </summary>
internal static class TypeTestExtensions
{
    public static bool IsOwnerScope(this IOwner owner)
    {
        return owner is OwnerScope;
    }

    public static bool IsLocalScope(this IOwner owner)
    {
        return owner is ValueNode2;
    }

    public static bool IsLocalMember(this IOwner owner)
    {
        return owner is ParameterDeclaration parameter && parameter.Parent is ValueNode2 value && value.ValueSlot.IsSame(parameter);
    }
}
