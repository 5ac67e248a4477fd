/// <summary>A config value holding a long.</summary>
internal sealed class EnumValue
{
    public readonly long Value;

    public EnumValue(long value)
    {
        Value = value;
    }
}
