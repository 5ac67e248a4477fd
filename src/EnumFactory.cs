using System.Collections.Generic;

/// <summary>
/// Binds values of T to the members of a config enum type: each registered value gets a member of
/// the registered name. The enum type is made when first needed, after all registrations.
/// </summary>
internal sealed class EnumFactory<T> : DescriptorBase<T>, IBuilder<T>
{
    private readonly string name;
    private readonly TinmanModule module;
    private readonly Equality<T> equality;
    private readonly ItemAction<T> itemAction;
    private readonly bool flags;
    private readonly List<string> names = new List<string>();
    private readonly List<T> values = new List<T>();
    private string defaultName;
    private bool strict;
    private bool lenient;
    private IMerger<T> merger;
    private EnumType type;

    private EnumFactory(string name, TinmanModule module, Equality<T> equality, ItemAction<T> itemAction, bool flags)
    {
        this.name = name;
        this.module = module;
        this.equality = equality;
        this.itemAction = itemAction;
        this.flags = flags;
    }

    public static IBuilder<T> Create(string name, TinmanModule module, Equality<T> equality = null, ItemAction<T> itemAction = null, bool flags = false)
    {
        return new EnumFactory<T>(name, module, equality, itemAction, flags);
    }

    public static IBuilder<T> NewBuilder(string name, TinmanModule module, Equality<T> equality = null, ItemAction<T> itemAction = null, bool flags = false)
    {
        return Create(name, module, equality, itemAction, flags);
    }

    /// <summary>The enum type; the item action may add values before it is made.</summary>
    public override ConfigType Schema
    {
        get
        {
            if (type == null)
            {
                if (itemAction != null)
                {
                    itemAction(this);
                }
                EnumBuilder builder = EnumType.Create(name, module);
                foreach (string member in names)
                {
                    builder.AddMember(member);
                }
                // AddMember makes the member added last the default; adding a name again only
                // selects it. Without a registered default the first member is the default.
                if (names.Count > 0)
                {
                    builder.AddMember(defaultName ?? names[0]);
                }
                if (flags)
                {
                    builder.AsFlags();
                }
                type = builder.Build();
            }
            return type;
        }
    }

    public void Register(string name, T value, string description = null)
    {
        names.Add(name);
        values.Add(value);
    }

    public void RegisterDefault(string name, T value, string description = null)
    {
        Register(name, value, description);
        defaultName = name;
    }

    /// <summary>
    /// strict: only values of the enum type itself are read, without conversion. lenient: a value
    /// that does not convert reads as the default member's value instead of failing.
    /// </summary>
    public IBuilder<T> WithOptions(bool strict = false, bool lenient = false)
    {
        this.strict = strict;
        this.lenient = lenient;
        return this;
    }

    /// <summary>Keeps the merger that combines values of this binder.</summary>
    public IBinder<T> WithMerger(IMerger<T> merger)
    {
        this.merger = merger;
        return this;
    }

    public IBuilder<T> WithComparer(IComparer<T> comparer)
    {
        T[] sortedValues = values.ToArray();
        string[] sortedNames = names.ToArray();
        System.Array.Sort(sortedValues, sortedNames, comparer);
        values.Clear();
        values.AddRange(sortedValues);
        names.Clear();
        names.AddRange(sortedNames);
        return this;
    }

    public override ConfigValue Serialize(T value)
    {
        EnumType enumType = (EnumType)Schema;
        for (int i = 0; i < values.Count; i++)
        {
            if (equality != null ? equality(values[i], value) : EqualityComparer<T>.Default.Equals(values[i], value))
            {
                return new EnumConfigValue(enumType, enumType.IndexOf(names[i]));
            }
        }
        throw ConfigException.CannotBuildType("EnumFactory.ToValue", name, value == null ? "null" : value.ToString());
    }

    protected override T Deserialize(ConfigValue value)
    {
        EnumType enumType = (EnumType)Schema;
        if (value.ValueType == enumType)
        {
            return values[names.IndexOf(enumType.GetMember((int)value.AsNumber).Name)];
        }
        if (strict)
        {
            throw ConfigException.NotAssignable("EnumFactory.FromValue", value.ValueType, enumType);
        }
        try
        {
            return base.Deserialize(value);
        }
        catch (ConfigException)
        {
            if (!lenient || names.Count == 0)
            {
                throw;
            }
            return values[names.IndexOf(defaultName ?? names[0])];
        }
    }
}
