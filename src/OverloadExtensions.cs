/// <summary>
/// Maps between group positions and container parameters, skipping an implicit leading parameter
/// when the container has one. With an implicit parameter and three parameters, ParameterCount
/// gives 2 and the parameter at slot 1 has index 0. ParameterAt returns the group child while the
/// index is in range, otherwise the shifted parameter's modifiers target.
/// </summary>
internal static class OverloadExtensions
{
    public static CallableSymbol ParameterAt(this IContainer container, MemberGroup2 group, int index)
    {
        return index < group.Children.Count ? group.Children[index] : (container.HasImplicitParameter ? ++index : index, container.Parameters[index].Modifiers.Target).Item2;
    }

    public static int ParameterCount(this IContainer container)
    {
        var count = container.Parameters.Count;

        if (container.HasImplicitParameter)
        {
            count--;
        }

        return count;
    }

    public static int IndexOf(this IContainer container, ParameterDeclaration parameter)
    {
        if (!(container.Parameters.IndexOf(parameter) is int index and >= 0))
        {
            return -1;
        }

        if (container.HasImplicitParameter)
        {
            index--;
        }

        return index;
    }

    public static bool IsExtensionMethod(this IContainer container)
    {
        return container.Declaration.HasAnnotation(WellKnownNames.NonSerializedName);
    }
}
