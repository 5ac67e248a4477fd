/// <summary>A config value holding a long.</summary>
internal sealed class TimeValue
{
    public readonly long Value;

    public TimeValue(long value)
    {
        Value = value;
    }
}
