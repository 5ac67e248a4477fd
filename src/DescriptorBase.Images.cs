internal abstract partial class DescriptorBase<T>
{
    /// <summary>The value of the named member of a config record (see <see cref="FromChild"/>).</summary>
    public T Get(ConfigValue config, string member) => FromChild(config, member);

    /// <summary>The values of a config array (see <see cref="BindArray"/>).</summary>
    public T[] GetArray(ConfigValue config) => BindArray(config);
}
