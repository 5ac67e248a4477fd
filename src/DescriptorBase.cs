using System.Collections.Generic;

/// <summary>
/// Converts values of T to and from config values of the type <see cref="Schema"/>. Subclasses write
/// <see cref="Serialize"/> and read exact schema values in <see cref="Deserialize"/>, handing any other
/// value type to the base, which converts it to the schema type first.
/// </summary>
internal abstract partial class DescriptorBase<T> : IBinder<T>, INamed, IDirectoryProvider
{
    public abstract ConfigType Schema { get; }

    public ConfigType Name
    {
        get { return Schema; }
    }

    protected ConfigType TargetType
    {
        get { return Schema; }
    }

    public abstract ConfigValue Serialize(T value);

    public ConfigValue ToValue(T value)
    {
        return Serialize(value);
    }

    /// <summary>A null config value gives <see cref="NullInstance"/>.</summary>
    public virtual T FromValue(ConfigValue value)
    {
        if (value.IsNull)
        {
            return NullInstance();
        }
        return Deserialize(value);
    }

    /// <summary>
    /// Reached for values that are not of the subclass's own type: the value is converted to the
    /// schema type and read again; one that does not convert to another type is an error.
    /// </summary>
    protected virtual T Deserialize(ConfigValue value)
    {
        ConfigExpression converted = TargetType.MatchConversion(new HexLiteralExpression(value, false), true, new TypeVisitSet());
        ConfigValue result;
        if (converted == null || (object)(result = converted.Evaluate(null, null)).ValueType == (object)value.ValueType)
        {
            throw ConfigException.NotAssignable("Descriptor.FromValue", value.ValueType, TargetType);
        }
        return FromValue(result);
    }

    protected virtual T NullInstance()
    {
        return default(T);
    }

    public T ReadChild(ConfigValue config, string name) => FromChild(config, name);

    public T GetValue(ConfigValue config, string name) => FromChild(config, name);

    public T[] FromArray(ConfigValue config) => BindArray(config);

    public T FromChild(ConfigValue config, string name)
    {
        return FromValue(config.GetChild(name));
    }

    public T BindMember(ConfigValue config, string member)
    {
        return FromChild(config, member);
    }

    public T BindName(NameNormalizer normalizer, string name)
    {
        return FromValue(normalizer.GetMember(name).ResolvedValue);
    }

    public T BindValue(ConfigValue config)
    {
        return FromValue(config);
    }

    public T[] BindArray(ConfigValue config)
    {
        if (config.IsNull)
        {
            return null;
        }
        ConfigList elements = config.Elements;
        T[] result = new T[elements.Count];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = FromValue(elements.GetAt(i));
        }
        return result;
    }

    public IIndexedList<T> BindList(ConfigValue config)
    {
        if (config.IsNull)
        {
            return null;
        }
        ConfigList elements = config.Elements;
        ArrayList<T> result = new ArrayList<T>(elements.Count);
        for (int i = 0; i < elements.Count; i++)
        {
            result.Add(FromValue(elements.GetAt(i)));
        }
        return result;
    }

    public ConfigValue SerializeArray(T[] values)
    {
        return values == null ? Schema.MakeArray().CreateValue() : SerializeSequence(values);
    }

    public ConfigValue SerializeList(IReadOnlyList<T> values)
    {
        return values == null ? Schema.MakeArray().CreateValue() : SerializeSequence(values);
    }

    /// <summary>An array value of the schema's array type, with one element per value.</summary>
    public ConfigValue SerializeSequence(IEnumerable<T> values)
    {
        ConfigValue array = Schema.MakeArray().CreateValue().NewInstance();
        foreach (T value in values)
        {
            array.Elements.AddNew().CopyFrom(Serialize(value));
        }
        return array;
    }
}
