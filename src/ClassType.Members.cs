internal sealed partial class ClassType
{
    public ConfigValue Instantiate()
    {
        return CreateValue();
    }

    // Other names under which callers make a new value of the class (then call NewInstance on it).
    public ConfigValue Create() => CreateValue();
    public ConfigValue Describe() => CreateValue();
    public ConfigValue CreateConfig() => CreateValue();
    public ConfigValue GetConfig() => CreateValue();
    public ConfigValue GetDescriptor() => CreateValue();
    public ConfigValue Defaults() => CreateValue();
    public ConfigValue ToValue() => CreateValue();
}
