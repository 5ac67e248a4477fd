/// <summary>A config value holding a string.</summary>
internal sealed class StringValue
{
    public readonly string Value;

    public StringValue(string value)
    {
        Value = value;
    }
}
