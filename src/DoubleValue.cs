/// <summary>A config value holding a double.</summary>
internal sealed class DoubleValue
{
    public readonly double Value;

    public DoubleValue(double value)
    {
        Value = value;
    }
}
