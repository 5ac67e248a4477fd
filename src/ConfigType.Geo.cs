internal abstract partial class ConfigType
{
    /// <summary>The type named <paramref name="name"/>; an unknown name throws a <see cref="ConfigException"/>.</summary>
    public static ConfigType Parse(string name) => Get(name);
}
