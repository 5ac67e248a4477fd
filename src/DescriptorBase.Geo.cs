internal abstract partial class DescriptorBase<T>
{
    /// <summary>The value of the member <paramref name="name"/> of <paramref name="config"/>.</summary>
    public T ReadField(ConfigValue config, string name) => FromChild(config, name);
}

internal abstract partial class DescriptorBase<T>
{
    /// <summary>The value of the member <paramref name="name"/> of <paramref name="config"/>.</summary>
    public T Read(ConfigValue config, string name) => FromChild(config, name);
}
