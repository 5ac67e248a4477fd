/// <summary>
/// The other names under which the callers of a binder read a member or a value, write a value,
/// and touch the binder's field to have it set up.
/// </summary>
internal partial interface IBinder<T0>
{
    T0 Get(ConfigValue config, string member) => BindMember(config, member);

    T0 GetValue(ConfigValue config, string member) => BindMember(config, member);

    T0 Read(ConfigValue config, string member) => BindMember(config, member);

    T0 ReadField(ConfigValue config, string member) => BindMember(config, member);

    T0 ReadChild(ConfigValue config, string member) => BindMember(config, member);

    T0 ReadArgument(ConfigValue config, string member) => BindMember(config, member);

    T0 FromChild(ConfigValue config, string member) => BindMember(config, member);

    T0 FromField(ConfigValue config, string member) => BindMember(config, member);

    T0 DeserializeField(ConfigValue config, string member) => BindMember(config, member);

    T0 Decode(ConfigValue config, string member) => BindMember(config, member);

    T0 FromValue(ConfigValue config) => BindValue(config);

    T0[] ReadArray(ConfigValue config) => BindArray(config);

    T0[] GetArray(ConfigValue config) => BindArray(config);

    T0[] FromArray(ConfigValue config) => BindArray(config);

    ConfigValue Write(T0 value) => Serialize(value);

    ConfigValue ToRecord(T0 value) => Serialize(value);

    ConfigValue ToDocument(T0 value) => Serialize(value);

    ConfigValue ToConfig(T0 value) => Serialize(value);

    ConfigValue ToConfig(IReadOnlyList<T0> values) => SerializeList(values);

    ConfigValue ToValueArray(T0[] values) => SerializeArray(values);

    ConfigValue ToDocumentArray(T0[] values) => SerializeArray(values);

    ConfigValue Serialize(T0[] values) => SerializeArray(values);

    /// <summary>The value written as config source text.</summary>
    string ToText(T0 value) => Serialize(value)?.ToString();

    /// <summary>The name of <paramref name="value"/>, such as the member name of an enumeration value.</summary>
    string GetName(T0 value) => Serialize(value)?.AsString;

    string Format(T0 value) => GetName(value);

    /// <summary>The config type of the values this binder reads and writes.</summary>
    ConfigType NodeType => Name;

    /// <summary>Called on a binder's static field so that the field, and the types it registers, are set up.</summary>
    void Initialize()
    {
    }

    void Touch()
    {
    }
}
