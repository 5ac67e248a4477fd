internal sealed partial class ClassType
{
    /// <summary>A fresh value of this class with its default fields; callers take NewInstance() of it.</summary>
    public ConfigValue GetPrototype()
    {
        return CreateDefaultValue();
    }

    public ConfigValue __n4fece3d9314ac69cb1d255c9()
    {
        return GetPrototype();
    }
}
