/// <summary>A config value holding a bool.</summary>
internal sealed class BoolValue
{
    public readonly bool Value;

    public BoolValue(bool value)
    {
        Value = value;
    }
}
