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
}
