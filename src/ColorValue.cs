/// <summary>A config value holding a int.</summary>
internal sealed class ColorValue
{
    public readonly int Value;

    public ColorValue(int value)
    {
        Value = value;
    }
}
