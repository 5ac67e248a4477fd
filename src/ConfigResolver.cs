/// <summary>Static typing of names in config scripts.</summary>
internal static class ConfigResolver
{
    /// <summary>The declared result type of the function of the named script, or null.</summary>
    public static ConfigType GetReturnType(IStringContainer scope, string scriptName, string name)
    {
        VariableDeclaration declaration = scope.GetSubset(scriptName).GetSchema(name);
        return declaration == null ? null : declaration.ResolvedType;
    }

    /// <summary>The type of the name in the named script (or the scope itself), or null when unknown.</summary>
    public static ConfigType ResolveType(IStringContainer scope, string scriptName, string name)
    {
        return scope.GetSubset(scriptName).FindType(name);
    }
}
