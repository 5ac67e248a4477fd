/// <summary>A config value holding a long.</summary>
internal sealed class LongValue
{
    public readonly long Value;

    public LongValue(long value)
    {
        Value = value;
    }
}
