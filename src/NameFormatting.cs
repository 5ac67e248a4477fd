/// <summary>
/// The names the source writers give to the targets of references.
/// </summary>
internal static class NameFormatting
{
    /// <summary>
    /// A type by its class name, a parameter by its member name, any other member by its field
    /// name.
    /// </summary>
    public static string Format(NameProvider style, ContextBase node)
    {
        if (node is DeclarationBase declaration)
            return style.GetName(declaration, false);
        if (node is ParameterDeclaration parameter)
            return style.GetName(parameter);
        if (node is Symbol symbol)
            return style.GetName(symbol);
        return node.ToString();
    }

    /// <summary>
    /// The name of what the reference resolves to, or the name it was written with when it
    /// resolves to nothing.
    /// </summary>
    public static string Format<T>(NameProvider style, ReferenceNode.MultiReference<string, T> reference) where T : class, ContextBase
    {
        T target = reference.Resolved;
        return target == null ? reference.Target : Format(style, target);
    }

    public static string Format<T>(NameProvider style, ReferenceNode.MultiReference<Context, T> reference) where T : class, ContextBase
    {
        T target = reference.Resolved;
        return target == null ? reference.Target.ToString() : Format(style, target);
    }

    /// <summary>
    /// The name behind the global-namespace separator, as written after "global".
    /// </summary>
    public static string Qualify(this string name)
    {
        return "::" + name;
    }
}
