/// <summary>A config value holding a int.</summary>
internal sealed class IntValue
{
    public readonly int Value;

    public IntValue(int value)
    {
        Value = value;
    }
}
