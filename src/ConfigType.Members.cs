using System.Collections.Generic;

internal abstract partial class ConfigType
{
    public static ConfigType Boolean
    {
        get { return Bool; }
    }

    /// <summary>Integers are numbers in config scripts; there is no separate integer type.</summary>
    public static ConfigType Integer
    {
        get { return Number; }
    }

    public static ConfigType String
    {
        get { return Text; }
    }

    public static ConfigType BoolType
    {
        get { return Bool; }
    }

    public static ConfigType NumberType
    {
        get { return Number; }
    }

    public static ConfigType Int
    {
        get { return Number; }
    }

    public static ConfigType Real
    {
        get { return Number; }
    }

    public static ConfigType PathType
    {
        get { return Path; }
    }

    public static ConfigType StringType
    {
        get { return Text; }
    }

    public static ConfigType UnknownType
    {
        get { return Unknown; }
    }

    /// <summary>The type of a value that failed to evaluate: the unresolved placeholder.</summary>
    public static ConfigType Invalid
    {
        get { return Unknown; }
    }

    /// <summary>True for types whose values bit operators treat as whole numbers.</summary>
    public bool IsInteger
    {
        get { return IsNumber || IsValueEnum; }
    }

    public static ConfigType LookupType(string name, IReadOnlyList<string> imports, ClassType baseType)
    {
        return TryGet(name, imports, baseType);
    }

    public static ConfigType FindNamed(string name, IReadOnlyList<string> imports, ClassType baseType)
    {
        return TryGet(name, imports, baseType);
    }

    public ConfigValue MakeValue()
    {
        return CreateValue();
    }

    public ConfigValue CreateDefaultValue()
    {
        return CreateValue();
    }

    /// <summary>The value a field of this type starts with; enums start at their default member.</summary>
    public ConfigValue Default()
    {
        return CreateValue();
    }

    public ConfigValue GetDefault()
    {
        return Default();
    }

    public ClassType AsClassType()
    {
        return TryAsClass();
    }

    public ConfigArrayType GetArrayType()
    {
        return AsArray2();
    }

    public ConfigArrayType MakeArrayType()
    {
        return MakeArray();
    }

    public ConfigArrayType AsType()
    {
        return MakeArray();
    }

    public ConfigArrayType ToListType()
    {
        return MakeArray();
    }

    public ConfigArrayType ArrayOf()
    {
        return MakeArray();
    }

    public ConfigArrayType ToArray()
    {
        return MakeArray();
    }

    public ConfigArrayType ToArrayType()
    {
        return MakeArray();
    }

    /// <summary>The array type of this type, as the type of a list field.</summary>
    public ConfigType GetValue()
    {
        return MakeArray();
    }

    public string GetDisplayName(IReadOnlyList<string> imports = null, ClassType baseType = null)
    {
        return GetShortName(imports, baseType);
    }

    public string ToSourceString(IReadOnlyList<string> imports, ClassType baseType)
    {
        return GetShortName(imports, baseType);
    }

    /// <summary>The expression converted to this type; an expression that does not convert is returned as is.</summary>
    public ConfigExpression Coerce(ConfigExpression expression)
    {
        return Convert(expression);
    }

    internal ConfigExpression Coerce(ConfigExpression expression, TypeVisitSet visited)
    {
        return Convert(expression, visited);
    }

    /// <summary>True when a value of this type can stand for the value, as it is or converted.</summary>
    public bool Accepts(ConfigValue value, ConfigType requiredType)
    {
        return value.ValueType.IsSameOrSubtype(this) || CanConvert(value, requiredType);
    }

    /// <summary>
    /// True when this expected type turns the bare value into an instance of the given type, so the
    /// instance may be written as that value alone.
    /// </summary>
    public bool AcceptsShortForm(ConfigValue value, ConfigType type)
    {
        return !value.ValueType.IsSameOrSubtype(this) && CanConvert(value, type);
    }

    /// <summary>The type of a value left open: the placeholder type, to which arrays and classes convert.</summary>
    public static ConfigType Any
    {
        get { return Unknown; }
    }

    public bool IsAny
    {
        get { return (object)this == (object)Unknown; }
    }

    /// <summary>True for a type resolved later, which any value may turn out to match.</summary>
    public bool IsVariant
    {
        get { return this is DeferredType; }
    }

    /// <summary>The type a constraint's result must convert to: bool.</summary>
    public static ConfigType ConditionType
    {
        get { return Bool; }
    }

    /// <summary>The type of counts and indices: number.</summary>
    public static ConfigType CountType
    {
        get { return Number; }
    }

    /// <summary>The type of file and folder paths.</summary>
    public static ConfigType FilePathType
    {
        get { return Path; }
    }

    /// <summary>The type of names and identifiers: string.</summary>
    public static ConfigType NameType
    {
        get { return Text; }
    }

    public string DisplayNameFor(IReadOnlyList<string> imports, ClassType baseType)
    {
        return GetDisplayName(imports, baseType);
    }

    /// <summary>The type of a declaration with neither a type nor an initializer: the placeholder.</summary>
    public static ConfigType UndeclaredType
    {
        get { return Unknown; }
    }

    public ClassType AsClassOrNull()
    {
        return TryAsClass();
    }

    /// <summary>The expression converted to this type, as <see cref="Coerce(ConfigExpression)"/>.</summary>
    public ConfigExpression CoerceExpression(ConfigExpression expression)
    {
        return Convert(expression);
    }

    /// <summary>A new value of this type, as <see cref="CreateValue"/> makes it.</summary>
    public ConfigValue NewValue()
    {
        return CreateValue();
    }

    // Other names under which callers make a new value of the type (then usually call NewInstance on it).
    public ConfigValue Prototype() => CreateValue();
    public ConfigValue AsConfigValue() => CreateValue();
    public ConfigValue AsValue() => CreateValue();
    public ConfigValue CreateNode() => CreateValue();
    public ConfigValue CreateTemplate() => CreateValue();
    public ConfigValue GetTemplate() => CreateValue();
    public ConfigValue Template() => CreateValue();
    public ConfigValue GetPrototype() => CreateValue();
    public ConfigValue NewConfig() => CreateValue();
    public ConfigValue GetDefaults() => CreateValue();
    public ConfigValue EmptyValue() => CreateValue();
}
