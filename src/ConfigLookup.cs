using System.Collections.Generic;

/// <summary>Name lookups in config scopes that fail loudly where a plain Find gives null.</summary>
internal static class ConfigLookup
{
    /// <summary>The value of the name (a variable, or a function called with the arguments).</summary>
    public static ConfigValue Lookup(IStringNode scope, string name, ConfigValue[] arguments)
    {
        ConfigValue value = scope.Find(name, arguments);
        if (value == null)
        {
            throw ConfigException.UnresolvedIdentifier("ConfigScope.GetValue", name);
        }
        return value;
    }

    public static ConfigValue Find(IStringNode scope, string name, ConfigValue[] arguments)
    {
        return Lookup(scope, name, arguments);
    }

    /// <summary>Calls the function with the arguments evaluated in the caller's scope.</summary>
    public static ConfigValue Call(IStringNode functions, string name, ConfigExpression[] arguments, IStringNode scope)
    {
        ConfigValue[] values = new ConfigValue[arguments == null ? 0 : arguments.Length];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = arguments[i].Evaluate(scope, null);
        }
        return Lookup(functions, name, values);
    }

    /// <summary>The values of the parameters, in order, as bound in the call's local scope.</summary>
    public static IReadOnlyList<ConfigValue> CreateArguments(IStringNode locals, IReadOnlyList<VariableDeclaration> parameters)
    {
        ArrayList<ConfigValue> values = new ArrayList<ConfigValue>(parameters.Length);
        for (int i = 0; i < parameters.Length; i++)
        {
            values.Add(Lookup(locals, parameters.GetAt(i).Name, null));
        }
        return values;
    }
}
