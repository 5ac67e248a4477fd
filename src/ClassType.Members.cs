internal sealed partial class ClassType
{
    /// <summary>A fresh value of this class with its default fields; callers take NewInstance() of it.</summary>
    public ConfigValue GetPrototype()
    {
        return CreateValue();
    }

    public ConfigValue Instantiate()
    {
        return CreateValue();
    }
}
