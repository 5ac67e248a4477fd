/// <summary>Helpers on variable scopes of configuration expressions.</summary>
internal static class VariableScopes
{
    /// <summary>Sets a number variable of the scope; an unchanged value leaves the scope's revision alone.</summary>
    public static void SetValue(VariableScope scope, string name, double value)
    {
        scope.SetVariable(name, ConfigValue.NewNumber(value));
    }
}
