internal static partial class ConfigContextExtensions
{
    /// <summary>The type expected of the node about to be read or written; cleared once taken.</summary>
    public static ConfigType GetExpectedType(ScopedSettings settings)
    {
        return TakeExpectedType(settings);
    }

    /// <summary>The expected type of the enclosing node, left in place.</summary>
    public static ConfigType GetCurrentType(ScopedSettings settings)
    {
        return settings.Find("expected-type") as ConfigType;
    }

    public static void SetContext(ScopedSettings settings, ConfigType type)
    {
        SetExpectedType(settings, type);
    }

    public static void ExpectType(ScopedSettings settings, ConfigType type)
    {
        SetExpectedType(settings, type);
    }

    public static string NamespaceOf(string name)
    {
        return GetNamespace(name);
    }

    public static void SetPath(ScopedSettings settings, FilePath path)
    {
        SetResolver(settings, path);
    }

    /// <summary>Array types, whose values the binary operators combine as sets.</summary>
    public static bool IsSetType(ConfigType type)
    {
        return type.AsArray() != null;
    }

    public static bool IsCollection(ConfigType type)
    {
        return type.AsArray() != null;
    }

    /// <summary>"scope::name", or the one of the two that is given.</summary>
    public static string QualifiedName(string name, string scope)
    {
        return JoinScoped(scope, name);
    }

    public static void WriteNode(CodeWriter writer, CodeNode node, ConfigType expectedType, ScopedSettings settings)
    {
        WriteWithType(writer, node, expectedType, settings);
    }

    public static void WriteTyped(CodeWriter writer, CodeNode node, ConfigType expectedType, ScopedSettings settings)
    {
        WriteWithType(writer, node, expectedType, settings);
    }

    public static bool WriteTypeName(CodeWriter writer, ConfigType type, ConfigType expectedType, ScopedSettings settings)
    {
        return WriteType(writer, type, expectedType, settings);
    }
}

/// <summary>SetContext for the scope and the resolver path a parsed expression binds to.</summary>
internal static partial class ConfigContextExtensions
{
    public static void SetContext(ScopedSettings settings, IResolver scope)
    {
        SetScope(settings, scope);
    }

    public static void SetContext(ScopedSettings settings, FilePath resolver)
    {
        SetResolver(settings, resolver);
    }
}
