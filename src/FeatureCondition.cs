/// <summary>
/// The feature a shader member depends on, as its "If" attribute names it: "Name" for a member
/// written when the feature is on, "!Name" for one written when it is off.
/// </summary>
internal sealed class FeatureCondition
{
    public readonly string Name;

    /// <summary>
    /// The state of the feature the member is written for.
    /// </summary>
    public readonly bool Expected;

    public FeatureCondition(string text)
    {
        text = text.Trim();
        Expected = !text.StartsWith("!");
        Name = Expected ? text : text.Substring(1).Trim();
    }
}
